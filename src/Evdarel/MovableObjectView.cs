/*
 * Moves a platform along an ordered list of path nodes and keeps the nodes it carries linked to
 * nearby nodes in the level. The Go commands (GoNext, GoPrevious, GoLoop, GoPingPong, SwitchIt)
 * wait ActivateDelay when it is positive, pick an index into Path and pass that node to
 * Controller.GoTo. On arrival, onNodeReached relinks the dynamic nodes to allowed nodes in range,
 * and with AutoMove calls PathMove again, so the platform keeps stepping through the path. Outside
 * links are dropped when PathMove starts a move and, during the game, whenever Update finds them
 * stretched past the maximum distance. All movement methods share currentPathPos, traversDir and
 * traversPathRoutine, and ResetMe sets them back to index 0 moving forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using Utils.Behaviours;

namespace Evdarel
{
    public partial class MovableObjectView : ActorView<MovableObjectModel, MovableObjectController<MovableObjectModel>>
    {
        /// <summary>
        /// Carried nodes whose links to outside nodes are made and broken by distance; the
        /// connection checks scan each of them.
        /// </summary>
        public List<NodeView>                DynamicNodesOnMovable;
        /// <summary>
        /// Ordered nodes the platform visits; currentPathPos indexes into this array.
        /// </summary>
        [Header("MovableObject Settings")]     public NodeView[] Path;
        public PathTypeEnum PathType;
        /// <summary>
        /// Index into Path of the current target. PathMove wraps it or turns it around, and
        /// DoGoNext and DoGoPrevious clamp it to the array.
        /// </summary>
        int currentPathPos;
        /// <summary>
        /// Step of +1 or -1 that PINGPONG mode adds to currentPathPos; PathMove flips it at the
        /// ends.
        /// </summary>
        int traversDir = 1;
        public bool CheckOnStart = true;
        /// <summary>
        /// Handle that ResetMe and the move methods stop before a new move; ActorWait stores its
        /// pending wait here.
        /// </summary>
        IEnumerator traversPathRoutine;
        /// <summary>
        /// Every NodeView under this object, gathered in Awake. The range checks use it to tell
        /// carried nodes from outside ones, so links between carried nodes are never made or
        /// removed by distance.
        /// </summary>
        List<NodeView> myNodesOnObject;
        LineRenderer              lastLine;

        /// <summary>
        /// When true, Update also adds new links every game frame, not only when a node is reached.
        /// </summary>
        public bool CheckConnectionContinuously;
        /// <summary>
        /// Only these nodes can be linked to a dynamic node; a node in range that is not listed is
        /// skipped.
        /// </summary>
        public List<NodeView> AllowedNodes;

        /// <summary>
        /// Seconds that each Go command and PathMoveRoutine wait before acting; zero or less acts
        /// at once.
        /// </summary>
        public float ActivateDelay;
        /// <summary>
        /// When set, ResetMe returns at once and keeps the index, direction and links.
        /// </summary>
        public bool  DontReset;

            #region AudioSource
        AudioSource MoveSFX;
            #endregion
        IEnumerator fadeSFXRoutine;

        /// <summary>
        /// Set by PathMove and cleared in TriggerNodeReached. Because it is set before synced
        /// elevators are started, two elevators that list each other do not start each other again
        /// and again.
        /// </summary>
        bool platformIsMoving;
        public bool PlatformIsMoving { get { return platformIsMoving; } }

        /// <summary>
        /// Falls back to this object's own transform in Awake when left empty.
        /// </summary>
        public Transform TerminalIndication;

        /// <summary>
        /// Elevators started together with this one in PathMove, unless they are already moving.
        /// </summary>
        public List<MovableObjectView> SyncedElevators;

        /// <summary>
        /// Both arrows must be set; if either is missing, neither is switched.
        /// </summary>
        [Header("Elevator Arrows")]
        public SpriteRenderer ArrowUp;
        public SpriteRenderer ArrowDown;

        public override void Awake()
        {
            // Gathered before the base Awake runs, so the range checks have the carried nodes from
            // the start.
            myNodesOnObject = gameObject.GetComponentsInChildren<NodeView>().ToList();

            if (TerminalIndication == null)
            {
                TerminalIndication = transform;
            }
                
            base.Awake();
            SetNodeEffectsToChildren();
            // The offset passed is the platform's position minus its start node's position: a
            // platform at (0,2,0) over a start node at (0,0,0) gives (0,2,0).
            SetMoveOffset(transform.position - StartNode.myTransform.position);

            // Removed again in OnDestroy.
            OnNodeReached += onNodeReached;

            // Add pausing
            Pausable pausable = gameObject.AddComponent<Pausable>();
            pausable.PauseAnimator = true;
            pausable.PauseAudioSource = true;
            pausable.PauseRigidbody = true;
            // Scripts are left unpaused, so Update and PathMoveRoutine test isInGameState
            // themselves.
            pausable.PauseMonoBehaviours = false;
        }

        /// <summary>
        /// Sets the emission color of every material whose name contains "Emissive" on any child
        /// MeshRenderer. Reading rend.materials gives per-renderer instances, so the shared
        /// material assets keep their color.
        /// </summary>
        public void Colorize(Color col)
        {
            List<Material> materials = new List<Material>();
            MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer rend in rends)
            {
                foreach (Material m in rend.materials)
                {
                    if (m.name.Contains("Emissive"))
                    {
                        materials.Add(m);
                    }
                }
            }

            foreach (Material m in materials)
            {
                setMaterialEmissionColor(m, col);
            }
        }

        void setMaterialEmissionColor(Material material, Color color)
        {
            material.SetColor("_EmissionColor", color);
        }

        /// <summary>
        /// Marks the platform as stopped and updates the arrows: at index 0 the up arrow shows, and
        /// at any other index the down arrow shows.
        /// </summary>
        public override void TriggerNodeReached()
        {
            platformIsMoving = false;
            if (ArrowUp != null && ArrowDown != null)
            {
                if (currentPathPos == 0)
                {
                    ArrowUp.enabled = true;
                    ArrowDown.enabled = false;
                }
                else
                {
                    ArrowUp.enabled = false;
                    ArrowDown.enabled = true;
                }
            }
            base.TriggerNodeReached();
        }

        public override void TriggerNodeAlmostReached()
        {
            // The move sound starts fading before arrival rather than at the node.
            fadeSFXOut();
            base.TriggerNodeAlmostReached();
        }

        public override void Start()
        {
            base.Start();
            if (CheckOnStart)
            {
                // First linking of the carried nodes to the level, before any move.
                CheckForDynamicConnection();
            }

            // Same arrow rule as in TriggerNodeReached, applied to the starting index.
            if (ArrowUp != null && ArrowDown != null)
            {
                if (currentPathPos == 0)
                {
                    ArrowUp.enabled = true;
                    ArrowDown.enabled = false;
                }
                else
                {
                    ArrowUp.enabled = false;
                    ArrowDown.enabled = true;
                }
            }
        }

        /// <summary>
        /// Each child node gets a ParentToObjectNodeEffect that points at this object and is set to
        /// always update its line, since these nodes move with the platform.
        /// </summary>
        void SetNodeEffectsToChildren()
        {
            NodeView[] nodes = GetComponentsInChildren<NodeView>();

            foreach (var n in nodes)
            {
                n.AlwaysUpdateLineRenderer = true;
                ParentToObjectNodeEffect parentEffect = n.gameObject.AddComponent<ParentToObjectNodeEffect>();
                parentEffect.NewRootObject = MyTransform;
                n.UpdateNodeEffects();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            OnNodeReached -= onNodeReached;
        }

        /// <summary>
        /// Unlinks, in both directions, any outside node farther than
        /// MaxDistanceForDynamicConnection from a dynamic node. Squared distances are compared:
        /// with a maximum of 3 the limit is 9, so a target 4 units away gives 16 and is dropped.
        /// </summary>
        void checkForOutOfRangeConnections()
        {
            float sqrMaxDistance = Mathf.Pow(runtimeModel.MaxDistanceForDynamicConnection, 2f);

            foreach (NodeView nodeOrig in DynamicNodesOnMovable)
            {
                if (nodeOrig == null || nodeOrig.Connections == null)
                {
                    continue;
                }

                // Iterates over a copy, so unlinking inside the loop cannot alter the collection
                // being enumerated.
                List<NodeConnection> nodeConnections = new List<NodeConnection>(nodeOrig.Connections);

                foreach (NodeConnection nodeCon in nodeConnections)
                {
                    // Links to other nodes on this platform are never dropped by distance.
                    if (!myNodesOnObject.Contains(nodeCon.targetNode as NodeView))
                    {
                        float sqrDistance = (nodeOrig.myTransform.position - nodeCon.targetNode.MyTransform.position).sqrMagnitude;

                        if (sqrDistance > sqrMaxDistance)
                        {
                            nodeOrig.RemoveConnectedNode((nodeCon.targetNode as NodeView), false);
                            nodeCon.targetNode.RemoveConnectedNode(nodeOrig, false);
                        }
                    }
                }
            }
        }

        void LateConnectionCheck(float delay)
        {
            StartCoroutine(LateConnectionCheckRoutine(delay));
        }

        /// <summary>
        /// Used by ResetMe to relink one second after a reset.
        /// </summary>
        IEnumerator LateConnectionCheckRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            CheckForDynamicConnection();
        }

        /// <summary>
        /// Prunes stretched links first, then links each dynamic node both ways to every allowed
        /// node in range.
        /// </summary>
        void CheckForDynamicConnection()
        {
            checkForOutOfRangeConnections();

            foreach (NodeView dynNode in DynamicNodesOnMovable)
            {
                List<NodeView> nodesInRange = getNearbyNodes(dynNode, runtimeModel.MaxDistanceForDynamicConnection);

                foreach (NodeView nearbyNode in nodesInRange)
                {
                    if (!AllowedNodes.Contains(nearbyNode))
                    {
                        continue;
                    }

                    // Skips the node itself and nodes it already holds, so repeated calls, such as
                    // every frame with CheckConnectionContinuously, add no duplicate links.
                    if (nearbyNode == dynNode || dynNode.ConnectedNodes.Contains(nearbyNode))
                    {
                        continue;
                    }

                    dynNode.ConnectedNodes.Add(nearbyNode);
                    dynNode.ConnectNode(nearbyNode, false);
                    nearbyNode.ConnectBackNode(dynNode, false);
                }
            }
        }

        /// <summary>
        /// Searches a sphere of the model's MaxDistanceForDynamicConnection around origin on
        /// DynamicNodeLayerMask, and keeps only hits that are not carried by this platform.
        /// </summary>
        List<NodeView> getNearbyNodes(NodeView origin, float radius)
        {
            List<NodeView> potentialConnections = new List<NodeView>();
            List<Collider> myColliders = Physics.OverlapSphere(origin.myTransform.position, runtimeModel.MaxDistanceForDynamicConnection, runtimeModel.DynamicNodeLayerMask).ToList();

            foreach (Collider col in myColliders)
            {
                if (!myNodesOnObject.Contains(col.GetComponent<NodeView>()))
                {
                    potentialConnections.Add(col.gameObject.GetComponent<NodeView>());
                }
            }

            // Removes origin even when it is not a child of this object and so was not excluded
            // above.
            if (potentialConnections.Contains(origin))
            {
                potentialConnections.Remove(origin);
            }

            return potentialConnections;
        }

        /// <summary>
        /// Relinks at the reached node, marks arrival, and with AutoMove starts the next step right
        /// away.
        /// </summary>
        void onNodeReached(INode node)
        {
            CheckForDynamicConnection();

            nodeReached = true;
            if (runtimeModel.AutoMove)
            {
                PathMove();
            }
        }

        /// <summary>
        /// Does no work outside the game state; otherwise prunes stretched links every frame before
        /// the base update.
        /// </summary>
        public override void Update()
        {
            if (!isInGameState())
            {
                return;
            }

            checkForOutOfRangeConnections();

            if (CheckConnectionContinuously)
            {
                CheckForDynamicConnection();
            }
            base.Update();
        }

        /// <summary>
        /// Left empty, so detected actors trigger nothing on a platform.
        /// </summary>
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

        /// <summary>
        /// After the wait at an end of the path, the platform moves on to the node that PathMove
        /// turned the index to. An index off the path is first clamped back onto it, with the
        /// direction turned toward the path's interior: with 4 nodes and an index of 4, the
        /// direction becomes -1 and the index becomes 2.
        /// </summary>
        IEnumerator ActorWaitRoutine(float duration)
        {
            yield return new WaitForSeconds(duration);
            if (currentPathPos >= Path.Length)
            {
                traversDir = -1;
                currentPathPos = Path.Length - 2;
            }
            else if (currentPathPos < 0)
            {
                traversDir = 1;
                currentPathPos = 1;
            }

            if (currentPathPos >= 0 && currentPathPos <= Path.Length - 1)
            {
                Controller.GoTo(Path[currentPathPos], false);
            }
        }

        /// <summary>
        /// Stops any pending wait or move, puts the index back to 0 moving forward, runs the base
        /// reset, and relinks one second later.
        /// </summary>
        public override void ResetMe(bool hardReset = false)
        {
            if (DontReset)
            {
                return;
            }
            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
                traversPathRoutine = null;
            }

            currentPathPos = 0;
            traversDir = 1;
            
            base.ResetMe(hardReset);
            
            LateConnectionCheck(1f);
        }

        /// <summary>
        /// With AutoMove, this first PathMove starts the cycle; after that, onNodeReached triggers
        /// each further step.
        /// </summary>
        public override void GameStart()
        {
            if (runtimeModel.AutoMove)
            {
                PathMove();
            }
        }

        /// <summary>
        /// Each Go command follows the same pattern: wait ActivateDelay in a coroutine when it is
        /// positive, otherwise call its Do method directly.
        /// </summary>
        public void GoLoop()
        {
            if (ActivateDelay > 0f)
            {
                StartCoroutine(GoLoopRoutine());
            }
            else
            {
                DoGoLoop();
            }
        }

        /// <summary>
        /// Switches to LOOP and takes one step; with AutoMove, further steps follow on each
        /// arrival.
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
            if (ActivateDelay > 0f)
            {
                StartCoroutine(GoNextRoutine());
            }
            else
            {
                DoGoNext();
            }
        }

        /// <summary>
        /// Moves one node forward and clamps at the end: with 3 nodes and index 2 the index becomes
        /// 3, then 2, so the platform re-targets its last node. Unlike PathMove, it drops no links
        /// first.
        /// </summary>
        public void DoGoNext()
        {
            if (Path.Length < 1)
            {
                return;
            }

            fadeSFXIn();
            nodeReached = false;

            // Stopping the held routine keeps an earlier ActorWait from moving the platform after
            // this command.
            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
            }

            traversPathRoutine = PathMoveRoutine();

            currentPathPos++;
            if (currentPathPos >= Path.Length)
            {
                currentPathPos = Path.Length - 1;
            }

            Controller.GoTo(Path[currentPathPos], false);
        }

        public void SwitchIt()
        {
            if (ActivateDelay > 0f)
            {
                StartCoroutine(SwitchItRoutine());
            }
            else
            {
                DoSwitchIt();
            }
        }

        /// <summary>
        /// Toggles the index between 0 and 1 and moves to that node.
        /// </summary>
        public void DoSwitchIt()
        {
            if (currentPathPos == 0)
                currentPathPos = 1;
            else
                currentPathPos = 0;
            // Needs at least two path nodes, since index 1 is used directly.
            Controller.GoTo(Path[currentPathPos], false);
        }

        public void GoPrevious()
        {
            if (ActivateDelay > 0f)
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

        /// <summary>
        /// Mirror of DoGoNext: the index steps back by one and stays at 0 when it is already there.
        /// </summary>
        public void DoGoPrevious()
        {
            if (Path.Length < 1)
            {
                return;
            }

            fadeSFXIn();
            nodeReached = false;

            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
            }

            traversPathRoutine = PathMoveRoutine();

            currentPathPos--;

            if (currentPathPos < 0)
                currentPathPos = 0;

            Controller.GoTo(Path[currentPathPos], false);
        }

        public void GoPingPong()
        {
            if (ActivateDelay > 0f)
            {
                StartCoroutine(GoPingPongRoutine());
            }
            else
            {
                DoGoPingPong();
            }
        }

        /// <summary>
        /// Switches to PINGPONG, starts the move sound, and takes one step through PathMove.
        /// </summary>
        public void DoGoPingPong()
        {
            if (this.PathType != PathTypeEnum.PINGPONG)
            {
                PathType = PathTypeEnum.PINGPONG;
            }

            fadeSFXIn();

            PathMove();
        }

        /// <summary>
        /// Unlinks every outside node from each dynamic node regardless of distance, leaving links
        /// between carried nodes in place.
        /// </summary>
        void removeConnections()
        {
            foreach (NodeView nodeOrig in DynamicNodesOnMovable)
            {
                List<NodeConnection> nodeConnections = new List<NodeConnection>(nodeOrig.Connections);

                foreach (NodeConnection nodeCon in nodeConnections)
                {
                    if (!myNodesOnObject.Contains(nodeCon.targetNode as NodeView))
                    {
                        nodeOrig.RemoveConnectedNode((nodeCon.targetNode as NodeView), false);
                        nodeCon.targetNode.RemoveConnectedNode(nodeOrig, false);
                    }
                }
            }
        }

        /// <summary>
        /// Takes one step along the path. It starts the synced elevators, drops outside links,
        /// stops any pending routine, chooses the next index by PathType, and targets that node.
        /// </summary>
        void PathMove()
        {
            if (Path.Length < 1)
            {
                return;
            }

            platformIsMoving = true;
            foreach(MovableObjectView mov in SyncedElevators)
            {
                if(!mov.PlatformIsMoving)
                {
                    mov.PathMove();
                }
            }

            removeConnections();
            nodeReached = false;

            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
            }

            switch (PathType)
            {
                // LOOP and LOOP_OUT wrap around: with 3 nodes, index 2 becomes 3 % 3 = 0.
                case PathTypeEnum.LOOP:
                case PathTypeEnum.LOOP_OUT:
                    currentPathPos++;
                    currentPathPos = currentPathPos % Path.Length;
                    break;
                case PathTypeEnum.PINGPONG:
                    // At the last node the index turns back one step; with 4 nodes it goes from 3
                    // to 2. A path with a single node gives -1, and the bounds check below then
                    // skips the move. With AutoMove the platform waits at either end, and the
                    // wait moves it on.
                    if (currentPathPos >= Path.Length - 1)
                    {
                        currentPathPos = Path.Length - 2;
                        traversDir *= -1;
                        if (runtimeModel.AutoMove)
                        {
                            ActorWait(runtimeModel.NodeWaitDuration);
                            return;
                        }
                    }
                    else if (currentPathPos == 0)
                    {
                        // At index 0 the direction is forced forward, so the index becomes 1. With
                        // AutoMove, the platform waits NodeWaitDuration at node 0, and the wait
                        // then targets node 1.
                        if (traversDir == -1)
                            traversDir *= -1;

                        currentPathPos += traversDir;
                        if (runtimeModel.AutoMove)
                        {
                            ActorWait(runtimeModel.NodeWaitDuration);
                            return;
                        }
                    }
                    else
                    {
                        // Between the ends the index steps by the current direction: index 2
                        // moving back becomes 1.
                        currentPathPos += traversDir;
                    }
                    break;
            }

            traversPathRoutine = PathMoveRoutine();


            // This guards against an index off either end. SINGLE_TRAVERS changes no index here
            // and simply re-targets the current node.
            if (currentPathPos >= 0 && currentPathPos <= Path.Length - 1)
            {
                Controller.GoTo(Path[currentPathPos], false);
            }
        }

        /// <summary>
        /// Gives the line the forward visualizer material, width and color gradient from
        /// VisualPosition's node model, and turns on its OffsetAnimation. It expects VisualPosition
        /// to be a NodeView and the line to carry an OffsetAnimation.
        /// </summary>
        void Visualize(LineRenderer lr, int dir = 1)
        {
            if (lr == null)
            {
                return;
            }
            lr.material = (VisualPosition as NodeView).runtimeModel.VisualizerLineMaterialForward;

            lr.startWidth = (VisualPosition as NodeView).runtimeModel.VisualizerLineWidth;
            lr.endWidth = (VisualPosition as NodeView).runtimeModel.VisualizerLineWidth;
            lr.colorGradient = (VisualPosition as NodeView).runtimeModel.VisualizerLineColorGradient;
            lr.GetComponent<OffsetAnimation>().enabled = true;
        }

        /// <summary>
        /// Undoes Visualize: turns off the offset animation and restores the normal line material,
        /// width, and a gradient built from VisualPosition's current color.
        /// </summary>
        void DeVisualize(LineRenderer lr)
        {
            if (lr == null)
            {
                return;
            }
            lr.GetComponent<OffsetAnimation>().enabled = false;
            lr.material = (VisualPosition as NodeView).runtimeModel.LineMaterial;

            lr.startWidth = (VisualPosition as NodeView).runtimeModel.LineWidth;
            lr.endWidth = (VisualPosition as NodeView).runtimeModel.LineWidth;
            lr.colorGradient = NodeView.GetGradientFromColor(VisualPosition.CurrentColor);
        }

        /// <summary>
        /// Waits frame by frame while the game is not in its game state or the platform is
        /// distracted, then waits ActivateDelay, then targets the node at the current index.
        /// </summary>
        IEnumerator PathMoveRoutine()
        {
            while (!isInGameState() || IsDistracted)
            {
                yield return null;
            }

            if (ActivateDelay > 0f)
            {
                yield return new WaitForSeconds(ActivateDelay);
            }

            Debug.Log("IM MOVING MOTTHA FOCKA!!!!");
            Controller.GoTo(Path[currentPathPos], false);
        }

        /// <summary>
        /// Collisions, triggers and visual updates are ignored by the platform.
        /// </summary>
        public override void OnCollisionEnter(Collision col)
        {
        }

        public override void OnTriggerEnter(Collider col)
        {
        }

        public override void UpdateVisuals()
        {
        }

        /// <summary>
        /// The bypass flag is always passed on as false, so the caller's value has no effect.
        /// </summary>
        public override void HackMe(bool byPassMarker = false)
        {
            base.HackMe(false);
        }

        public override void UnhackMe()
        {
            base.UnhackMe();
        }

        /// <summary>
        /// In the editor, draws a translucent yellow sphere around each dynamic node with the link
        /// distance as its radius. It reads Model and does nothing while Model is null.
        /// </summary>
        void OnDrawGizmos()
        {
            if (DynamicNodesOnMovable != null && DynamicNodesOnMovable.Count > 0 && Model != null)
            {
                foreach (NodeView dynNode in DynamicNodesOnMovable)
                {
                    Color col = Color.yellow;
                    col.a = .3f;
                    Gizmos.color = col;
                    Gizmos.DrawSphere(dynNode.transform.position, Model.MaxDistanceForDynamicConnection);
                }
            }
        }

        /// <summary>
        /// Chains points taken every 0.1 radians around center in the XZ plane, then closes the
        /// ring back to its first point.
        /// </summary>
        void horizontalRing(Vector3 center, float Radius, Color col)           // Create a circle using lines.
        {
            Gizmos.color = col;
            float theta = 0.0f;
            float x = Radius * Mathf.Cos(theta);
            float y = Radius * Mathf.Sin(theta);
            Vector3 pos = center + new Vector3(x, 0, y);
            Vector3 newPos = pos;
            Vector3 lastPos = pos;
            for (theta = 0.1f; theta < Mathf.PI * 2; theta += 0.1f)
            {
                x = Radius * Mathf.Cos(theta);
                y = Radius * Mathf.Sin(theta);
                newPos = center + new Vector3(x, 0, y);
                Gizmos.DrawLine(pos, newPos);
                pos = newPos;
            }
            Gizmos.DrawLine(pos, lastPos);
        }

        /// <summary>
        /// Builds points every 0.1 radians in the XY plane around the object's position, turns them
        /// by the object's rotation so the ring tilts with it, then chains the points and closes
        /// the ring.
        /// </summary>
        void verticalRing(float Radius, Color col)         
        {
            List<Vector3> points = new List<Vector3>();

            Gizmos.color = col;
            float theta = 0.0f;
            float x = Radius * Mathf.Cos(theta);
            float y = Radius * Mathf.Sin(theta);
            Vector3 pos = transform.position + new Vector3(x, y, 0);
            Vector3 newPos = pos;
            Vector3 lastPos = pos;

            for (theta = 0.1f; theta < Mathf.PI * 2; theta += 0.1f)
            {
                x = Radius * Mathf.Cos(theta);
                y = Radius * Mathf.Sin(theta);
                newPos = transform.position + new Vector3(x, y, 0);

                points.Add(newPos);
            }

            for (int i = 0; i < points.Count; i++)
            {
                points[i] = RotateAroundPoint(points[i], MyTransform.position, MyTransform.rotation);
            }

            for (int i = 0; i < points.Count - 1; i++)
            {
                Gizmos.DrawLine(points[i], points[i + 1]);
            }
            Gizmos.DrawLine(points[points.Count - 1], points[0]);
        }

        /// <summary>
        /// Rotates the offset from the pivot and adds the pivot back: rotating point (2,0,0) around
        /// pivot (1,0,0) by 90 degrees about Y turns the offset (1,0,0) into (0,0,-1), giving
        /// (1,0,-1).
        /// </summary>
        Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion rotation)
        {
            return rotation * (point - pivot) + pivot;
        }

        /// <summary>
        /// In PathMove, LOOP and LOOP_OUT wrap around the path and PINGPONG turns back at the ends,
        /// while SINGLE_TRAVERS changes no index and re-targets the current node.
        /// </summary>
        public enum PathTypeEnum
        {
            LOOP,
            PINGPONG,
            SINGLE_TRAVERS,
            LOOP_OUT

        }
    }
}
