/*
 * Turns an object through an ordered list of look-at targets, either one step at a time (next,
 * previous, switch) or automatically in loop or ping-pong order, and keeps the nodes on the object
 * linked to nearby level nodes as it turns. The step methods hand a target to the controller, and
 * Update sees that the reference changed and starts an eased rotation coroutine. When a rotation
 * ends, onNodeReached raises OnNodeReached and re-links the dynamic nodes; with AutoMove it then
 * waits NodeWaitDuration and calls PathMove for the next target. While the game runs, links to
 * nodes beyond the connection radius are dropped every frame, and new links are only made to nodes
 * listed in AllowedNodes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Utils.Helpers;

namespace Evdarel
{
    public class RotatableObjectView : ActorView<RotatableObjectModel, RotatableObjectController<RotatableObjectModel>>
    {

        /// <summary>
        /// These are nodes on this object that may link to nearby nodes outside it.
        /// </summary>
        public List<NodeView> DynamicNodesOnMovable;
        [Header("RotatableObject Settings")]
        public Transform[] RotationLookAt;
        /// <summary>
        /// This holds the target the view last started turning toward; Update compares it with
        /// Controller.currentLookAt to detect a new request.
        /// </summary>
        Transform VisualLookAtPos;
        public enum PathTypeEnum
        {
            LOOP,
            PINGPONG,
            SINGLE_TRAVERS,
            LOOP_OUT
        }
        public PathTypeEnum PathType;
        int currentPathPos;
        /// <summary>
        /// This holds either a pending auto-move wait, so a manual step, a new path move or a reset
        /// can stop it.
        /// </summary>
        IEnumerator traversPathRoutine;
        IEnumerator rotateRoutine;
        public bool CheckConnectionContinuously;
          /// <summary>
          /// Only nodes in this list can gain a dynamic link, even when they are in range.
          /// </summary>
          public List<NodeView> AllowedNodes;
          /// <summary>
          /// These are all nodes under this object, collected in Awake. Links between them are
          /// never added or removed dynamically, because they turn along with the object.
          /// </summary>
          List<NodeView> myNodesOnObject;
          LineRenderer lastLine;
          /// <summary>
          /// This is the number of seconds the Go* and SwitchIt entry points wait before they act;
          /// zero or less makes them act at once.
          /// </summary>
          public float ActivateDelay;
        public bool DontReset;

        public UnityEvent OnNodeReached;
        public Transform TerminalIndication;
        /// <summary>
        /// This is the ping-pong direction: +1 moves toward the end of the list and -1 back toward
        /// index 0.
        /// </summary>
        int traversDir = 1;


        public override void Awake()
        {
            // The nodes are gathered before base.Awake, so the list exists before anything else in
            // the view runs.
            myNodesOnObject = GetComponentsInChildren<NodeView>().ToList();
            if (TerminalIndication == null)
            {
                TerminalIndication = transform;

            }
            base.Awake();
            SetNodeEffectsToChildren();

            var pausable = gameObject.AddComponent<Utils.Behaviours.Pausable>();
            pausable.PauseAnimator = true;
            pausable.PauseAudioSource = true;
            pausable.PauseRigidbody = true;
            pausable.PauseMonoBehaviours = false;
        }

        private void SetNodeEffectsToChildren()
        {
            NodeView[] childNodeViews = GetComponentsInChildren<NodeView>();
            foreach (var item in childNodeViews)
            {
                item.AlwaysUpdateLineRenderer = true;
                // Each child node is tied to this object's transform through an added
                // ParentToObjectNodeEffect, and its effects are then refreshed.
                ParentToObjectNodeEffect parentEffect = item.gameObject.AddComponent<ParentToObjectNodeEffect>();
                parentEffect.NewRootObject = MyTransform;
                item.UpdateNodeEffects();
            }

        }

        /// <summary>
        /// Only materials whose name contains "Emissive" are tinted. Reading renderer.materials
        /// returns instances for each renderer, so the new color affects only this object's
        /// renderers.
        /// </summary>
        public void Colorize(Color col)
        {
            List<Material> emissionMats = new List<Material>();
            MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
            foreach (var item in mrs)
            {
                foreach (var mat in item.materials)
                {
                    if (mat.name.Contains("Emissive"))
                        emissionMats.Add(mat);
                }
            }
            foreach (var item in emissionMats)
            {
                setMaterialEmissionColor(item, col);
                }
            }

        void setMaterialEmissionColor(Material material,Color color)
        {
            material.SetColor("_EmissionColor", color);
            
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
        #region DynamicNodeConnection
        /// <summary>
        /// This searches a sphere of MaxDistanceForDynamicConnection around origin on
        /// DynamicNodeLayerMask. It drops nodes that belong to this object and also drops origin
        /// itself.
        /// </summary>
        List<NodeView> getNearbyNodes(NodeView origin, float radius)
        {
            List<NodeView> nodes = new List<NodeView>();
            List<Collider> nearbyColliders = Physics.OverlapSphere(origin.myTransform.position, runtimeModel.MaxDistanceForDynamicConnection, runtimeModel.DynamicNodeLayerMask).ToList();
            foreach (var col in nearbyColliders)
            {
                if (!myNodesOnObject.Contains(col.GetComponent<NodeView>()))
                    nodes.Add(col.gameObject.GetComponent<NodeView>());
            }
            if (nodes.Contains(origin))
                nodes.Remove(origin);
            return nodes;
        }
        void checkForOutOfRangeConnections()
        {
            // Comparing squared lengths avoids a square root; a radius of 3 gives a limit of 9.
            float maxDistanceSQR = Mathf.Pow(runtimeModel.MaxDistanceForDynamicConnection,2f);
            foreach (var movableNode in DynamicNodesOnMovable)
            {
                // The code iterates over a copy, because RemoveConnectedNode changes
                // movableNode.Connections inside the loop.
                List<NodeConnection> myConns = new List<NodeConnection>(movableNode.Connections);
                foreach (var connNode in myConns)
                {
                    if (!myNodesOnObject.Contains(connNode.targetNode as NodeView))
                    {
                        if ((movableNode.myTransform.position - connNode.targetNode.MyTransform.position).sqrMagnitude > maxDistanceSQR)
                        {
                            movableNode.RemoveConnectedNode(connNode.targetNode as NodeView, true);
                        }
                    }
                }

            }

        }
        /// <summary>
        /// Far links are removed first, then each movable node links in both directions to every
        /// allowed node in range that it is not already connected to. The self and duplicate check
        /// keeps ConnectedNodes free of repeated entries.
        /// </summary>
        void CheckForDynamicConnection()
        {
            checkForOutOfRangeConnections();
            List<NodeView> nearbyNodes;
            foreach (var movableNode in DynamicNodesOnMovable)
            {
                nearbyNodes = getNearbyNodes(movableNode, runtimeModel.MaxDistanceForDynamicConnection);

                foreach (var node in nearbyNodes)
                {
                    if (!AllowedNodes.Contains(node))
                        continue;
                    if (node==movableNode || movableNode.ConnectedNodes.Contains(node))
                        continue;
                    movableNode.ConnectedNodes.Add(node);
                    movableNode.ConnectNode(node);
                    node.ConnectBackNode(movableNode);
                }
            }
            UpdateVisuals();
        }

        void onNodeAlmostReached()
        {
            if (runtimeModel.SoundOnArrive != null)
                AudioObject.Play(SFXManager.SFXGroup, runtimeModel.SoundOnArrive);
        }

        /// <summary>
        /// This runs once at the end of each rotation. With AutoMove on, it starts the wait, which
        /// then calls PathMove, so an auto-moving object keeps cycling until it is reset or sent a
        /// manual step.
        /// </summary>
        void onNodeReached()
        {
            OnNodeReached.Invoke();
            CheckForDynamicConnection();
            nodeReached = true;
            if (runtimeModel.AutoMove)
            {
                ActorWait(runtimeModel.NodeWaitDuration);
            }
        }

        #endregion

        public override void Update()
        {
            // Outside the game state, neither rotation requests nor link upkeep are processed.
            if (!isInGameState())
                return;
            checkForOutOfRangeConnections();
            // The check compares references, so asking for the target that is already current
            // starts no rotation and does not trigger onNodeReached.
            if (VisualLookAtPos != Controller.currentLookAt)
            {
                VisualLookAtPos = Controller.currentLookAt;

                lastVisualUpdateTime = Time.time;
                // NodeMoveSpeed serves as the rotation rate: progress grows by speed times
                // deltaTime, so a speed of 2 finishes in about half a second.
                RotateTo(Controller.currentLookAt,runtimeModel.NodeMoveSpeed);
            }
            if (CheckConnectionContinuously)
            {
                CheckForDynamicConnection();
            }
                


        }
        void LateConnectionCheck(float delay)
        {
            StartCoroutine(LateConnectionCheckRoutine(delay));
        }

        /// <summary>
        /// A delayed re-link gives the objects moved by the reset time to settle before nodes are
        /// linked again.
        /// </summary>
        IEnumerator LateConnectionCheckRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            CheckForDynamicConnection();
        }

        #region RotationMeths
        public void RotateTo(Transform target,float rotSpeed)
        {
            // A new target stops the rotation still running, so only one reaches its target.
            if (rotateRoutine != null)
                StopCoroutine(rotateRoutine);
            rotateRoutine = RotateToRoutine(target, rotSpeed);
            StartCoroutine(rotateRoutine);
        }
        IEnumerator RotateToRoutine(Transform target, float rotSpeed)
        {
            Quaternion startRot = MyTransform.rotation;

            Vector3 dir = target.position - MyTransform.position;
            // LookRotation uses the full direction, so a target above or below the object also
            // tilts it.
            Quaternion endRot = Quaternion.LookRotation(dir);

            float easingVal = 0f;
            bool almost = false;
            for (float t = 0f; t < 1; t += rotSpeed*Time.deltaTime)
            {
                easingVal = runtimeModel.NodeMoveEasing.Evaluate(t);
                MyTransform.rotation = Quaternion.Lerp(startRot, endRot, easingVal);
                // The almost flag makes the arrive sound fire only once per rotation, on the first
                // frame where the eased value passes the threshold.
                if (!almost && easingVal > runtimeModel.AlmostTriggerLinearPosition)
                {
                    almost = true;
                    onNodeAlmostReached();
                }
                yield return null;
            }
            // Snapping to the end rotation covers the last frame, where t jumps past 1 before
            // reaching the target exactly.
            MyTransform.rotation= endRot;
            // Clearing the field marks the rotation as finished, so a later ResetMe does not clear
            // VisualLookAtPos and restart it.
            rotateRoutine = null;
            onNodeReached();
        }

        #endregion

        public void OnDetectActor()
        {
        }

        public override void DetectActor(Collider col)
        {

        }



        void ActorWait(float duration)
        {
            // Kept as the path routine, so a reset or a new move cancels a pending wait.
            traversPathRoutine = ActorWaitRoutine(duration);
            StartCoroutine(traversPathRoutine);
        }

        IEnumerator ActorWaitRoutine(float duration)
        {
            yield return new WaitForSeconds(duration);
            PathMove();
        }

        /// <summary>
        /// Unless DontReset is set, this stops any pending wait and any running rotation, returns
        /// to index 0 moving forward, runs the base reset and re-links nodes one second later.
        /// </summary>
        public override void ResetMe(bool hardReset = false)
        {
            if (DontReset)
                return;
            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
                traversPathRoutine = null;
            }
            // A rotation cut short here is started again toward its target once the game runs.
            if (rotateRoutine != null)
            {
                StopCoroutine(rotateRoutine);
                VisualLookAtPos = null;
            }
            currentPathPos = 0;
            traversDir = 1;
            base.ResetMe(hardReset);
            LateConnectionCheck(1f);
      
        }

        public override void GameStart()
        {
            if (runtimeModel.AutoMove)
            {
                // PathMove steps on from the reset position, so auto movement starts one entry
                // ahead of it.
                PathMove();
            }
        }
        /// <summary>
        /// This steps forward and stops at the last target without wrapping. With three targets at
        /// index 2, it stays at 2 and requests the same target again, so Update starts no rotation,
        /// although the leave sound still plays.
        /// </summary>
        public void DoGoNext()
        {
            if (RotationLookAt.Length < 1)
                return;
            // Clearing the wait means a manual step cancels any pending auto-move.
            nodeReached = false;
            if(traversPathRoutine!=null)
                StopCoroutine(traversPathRoutine);
            currentPathPos++;
            if(currentPathPos>=RotationLookAt.Length)
            {
                currentPathPos = RotationLookAt.Length - 1;
            
            }
            if(runtimeModel.SoundOnLeave!=null)
            AudioObject.Play(SFXManager.SFXGroup, runtimeModel.SoundOnLeave);
            Controller.RotateTo(RotationLookAt[currentPathPos]);
        }

        /// <summary>
        /// This mirrors DoGoNext, stopping at index 0 instead of wrapping.
        /// </summary>
        public void DoGoPrevious()
        {
            if (RotationLookAt.Length < 1)
                return;
            nodeReached = false;
            if (traversPathRoutine != null)
                StopCoroutine(traversPathRoutine);
            currentPathPos--;
            if (currentPathPos < 0)
            {
                currentPathPos = 0;

            }
            if(runtimeModel.SoundOnLeave!=null)
            AudioObject.Play(SFXManager.SFXGroup, runtimeModel.SoundOnLeave);
            Controller.RotateTo(RotationLookAt[currentPathPos]);
        }

        #region GoLOOP
        public void GoLoop()
        {
            if (ActivateDelay > 0)
            {
                StartCoroutine(GoLoopRoutine());
            }
            else
            {
                DoGoLoop();
            }
        }

        /// <summary>
        /// This switches the object to loop order permanently and moves one step at once.
        /// </summary>
        public void DoGoLoop()
        {
            
            if (PathType != PathTypeEnum.LOOP)
            {
                PathType = PathTypeEnum.LOOP;
            }
            PathMove();
        }

        IEnumerator GoLoopRoutine()
        {
            yield return new WaitForSeconds(ActivateDelay);
            DoGoLoop();
        }
        #endregion

        #region GoNEXT
        IEnumerator GoNextRoutine()
        {
            yield return new WaitForSeconds(ActivateDelay);
            DoGoNext();
        }

        IEnumerator GoPingPongRoutine()
        {
            yield return new WaitForSeconds(ActivateDelay);
            DoGoPingPong();
        }
        IEnumerator SwitchItRoutine()
        {
            yield return new WaitForSeconds(ActivateDelay);
            DoSwitchIt();
        }

        public void GoNext()
        {
            if (ActivateDelay > 0)
            {
                StartCoroutine(GoNextRoutine());
            }
            else
            {
                DoGoNext();
            }
        }

        public void SwitchIt()
        {
            if (ActivateDelay > 0)
            {
                StartCoroutine(SwitchItRoutine());
            }
            else
            {
                DoSwitchIt();
            }
        }

        /// <summary>
        /// This needs at least two targets, since index 1 is always used. Any index other than 0,
        /// for example 2 after DoGoNext, switches back to 0. Unlike the other steps, it leaves a
        /// pending auto-move wait running.
        /// </summary>
        public void DoSwitchIt()
        {

            // Toggles between the first two entries only and rotates the object to that one.
            if (currentPathPos == 0)
            {
                
                currentPathPos = 1;
            }
            else
            {

                currentPathPos = 0;
            }
            Controller.RotateTo(RotationLookAt[currentPathPos]);
        }
        #endregion


        #region GoPREVIOUS
        public void GoPrevious()
        {
            if (ActivateDelay > 0)
            {
                StartCoroutine(GoPreviousRoutine());
            }
            else
            {
                DoGoPrevious();
            }
        }

        IEnumerator GoPreviousRoutine()
        {
            yield return new WaitForSeconds(ActivateDelay);
            DoGoPrevious();
        }
        #endregion

        #region GoPINGPONG
        public void GoPingPong()
        {
            if (ActivateDelay > 0)
            {
                StartCoroutine(GoPingPongRoutine());
            }
            else
            {
                DoGoPingPong();
            }
        }

        /// <summary>
        /// This switches the object to ping-pong order permanently and moves one step at once.
        /// </summary>
        public void DoGoPingPong()
        {
            if(PathType != PathTypeEnum.PINGPONG)
            {
                PathType = PathTypeEnum.PINGPONG;
            }
            PathMove();
        }
        #endregion


        /// <summary>
        /// LOOP and LOOP_OUT wrap around, so three targets give 0→1→2→0. SINGLE_TRAVERS leaves the
        /// index as it is and requests the same target again, so nothing turns.
        /// </summary>
        void PathMove()
        {
            if (RotationLookAt.Length <1)
                return;
            nodeReached = false;
            if (traversPathRoutine != null)
                StopCoroutine(traversPathRoutine);
            switch (PathType)
            {
                case PathTypeEnum.LOOP:
                case PathTypeEnum.LOOP_OUT:
                    currentPathPos = currentPathPos + 1;
                    currentPathPos = currentPathPos % RotationLookAt.Length;
                    break;
                // With three targets starting at 0, the sequence is 0→1 (first branch), 1→2 (last
                // branch), 2→1 with the direction now -1, 1→0, and 0→1 with the direction set back
                // to +1.
                case PathTypeEnum.PINGPONG:
                    // At the last entry the direction turns back; with one target this gives index
                    // -1, and the check below then skips the rotation.
                    if (currentPathPos >= RotationLookAt.Length - 1)
                    {
                        currentPathPos = RotationLookAt.Length - 2;
                        traversDir = -1;
                    }
                    else if (currentPathPos == 0)
                    {
                        
                        if (traversDir == -1) // if traversDir has changed to EndOfRoute
                        {
                            traversDir = 1;
                        }
                        currentPathPos += 1;
                    }
                    else
                    {
                        currentPathPos += traversDir;
                    }
                    break;
                default:

                    break;
            }
            if (currentPathPos >= 0)
                Controller.RotateTo(RotationLookAt[currentPathPos]);
        }

        void Visualize(LineRenderer lr,int dir = 1)
        {
        }

        void DeVisualize(LineRenderer lr)
        {
        }

        /// <summary>
        /// This waits while the game is not in its game state or the object is distracted, then
        /// requests the target at the current index.
        /// </summary>
        IEnumerator PathMoveRoutine()
        {
            while (!isInGameState() ||IsDistracted)
            {
                
                yield return null;
            }

            Controller.RotateTo(RotationLookAt[currentPathPos]);
        }

        public override void OnCollisionEnter(Collision col)
        {
        }

        public override void OnTriggerEnter(Collider col)
        {
        }
        public override void UpdateVisuals()
        {
            
        }

       

        public override void HackMe(bool byPassMarker = false)
        {
            base.HackMe(false);
        }

        public override void UnhackMe()
        {
            base.UnhackMe();
        }

        /// <summary>
        /// In the Scene view, this draws a yellow ring of the connection radius around each movable
        /// node, using the model assigned in the editor.
        /// </summary>
        void OnDrawGizmos()
        {
            foreach (var movableNode in DynamicNodesOnMovable)
            {
                horizontalRing(movableNode.MyTransform.position, Model.MaxDistanceForDynamicConnection, Color.yellow);
            }
        }

        /// <summary>
        /// The ring steps 0.1 radians at a time, giving about 62 segments, and the last line joins
        /// back to the start point so the ring closes.
        /// </summary>
        void horizontalRing( Vector3 center, float Radius, Color col)
        {
            Gizmos.color = col;

            float theta = 0;
            float x = Radius * Mathf.Cos(theta);
            float y = Radius * Mathf.Sin(theta);
            Vector3 pos = center + new Vector3(x, 0, y);
            Vector3 newPos = pos;
            Vector3 lastPos = pos;
            for (theta = 0.1f; theta < Mathf.PI*2; theta += 0.1f)
            {
                x = Radius * Mathf.Cos(theta);
                y = Radius * Mathf.Sin(theta);
                newPos = center+ new Vector3(x, 0, y);
                Gizmos.DrawLine(pos, newPos);
                pos = newPos;
            }
            Gizmos.DrawLine(pos, lastPos);
        }

        /// <summary>
        /// This rotates point about pivot by moving it into pivot space, rotating it and moving it
        /// back.
        /// </summary>
        Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion rotation)
        {
            return rotation * (point - pivot) + pivot;
        }
    }
}
