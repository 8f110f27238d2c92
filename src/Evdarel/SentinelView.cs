/*
 * Drives a patrolling sentinel. It walks a list of path nodes in one of four patterns, draws its
 * vision cone each frame, and triggers the death screen when it sees or touches the player.
 * Movement is event driven: GameStart and every node-reached event call PathMove, which advances
 * currentPathPos, handles the path ends and hands the chosen node to the controller. Update feeds
 * ray hits from the controller into a child DetectorMesh. Only while in game, watching and not
 * hacked does it cast the detection ray fan. Hacking shrinks the watch distance to zero through an
 * eased coroutine, and a detection turns this sentinel and nearby sentinels toward the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Utils.Behaviours;

namespace Evdarel
{
    public class SentinelView : ActorView<SentinelModel, SentinelController<SentinelModel>>
    {
        [Header("Sentinel Settings")]
        public NodeView[] Path;

        public PathTypeEnum PathType;


        /// <summary>
        /// Index into Path of the node currently being walked to. ResetMe sets it to -1 so that
        /// GameStart's first step lands on 0.
        /// </summary>
        private int currentPathPos;
        /// <summary>
        /// Step direction through Path, +1 or -1. Only the PINGPONG branch of PathMove ever flips
        /// it.
        /// </summary>
        private int traversDir = 1;
        private IEnumerator traversPathRoutine;
        public Action OnActorDetected;
        public Material DetectorMaterial;

        private bool swayHidden;
        private LineRenderer lastLine;
        private DetectorMesh Detector;


        // KEYS
        public List<AbilityModel> MyKeyCards;
        Quaternion startRotation;

        private ParticleSystem myHackedPFX;
        private IEnumerator engageRoutineObj;



        /// <summary>
        /// Reads and writes Controller.CurrentWatchDistance, so the sway coroutines and Awake
        /// change the controller's value directly, with no local copy.
        /// </summary>
        private float currentWatchDistance
        {
            get => Controller.CurrentWatchDistance;
            set => Controller.CurrentWatchDistance = value;
        }


        /// <summary>
        /// Always returns MyTransform. Assignments are ignored.
        /// </summary>
        public Transform Visual { get => MyTransform; set { } }

        public override void Awake()
        {
            // Layer 10 is the layer SneakTrigger counts as a nearby enemy.
            gameObject.layer = 10;
            startRotation = transform.rotation;
            base.Awake();
            currentWatchDistance = runtimeModel.WatchDistance;

            Controller.OnDetectActor += OnDetectActor;
            // Each node-reached event calls PathMove, which picks the next node and sends the
            // sentinel there. This is what keeps the patrol going.
            OnNodeReached += onNodeReached;

            // The detector lives on a child at local origin, so its mesh follows this sentinel.
            // Update pushes fresh hit points into it every frame.
            GameObject go = new GameObject("Detector_Sentinel");
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            Detector = go.AddComponent<DetectorMesh>();
            Detector.SetOwner(this, DetectorMaterial);


            // Of the four flags, only audio is paused. Animator, rigidbody and behaviours keep
            // running.
            Pausable myPauser = gameObject.AddComponent<Pausable>();
            myPauser.PauseAnimator = false;
            myPauser.PauseAudioSource = true;
            myPauser.PauseRigidbody = false;
            myPauser.PauseMonoBehaviours = false;
        }

        public override void Start()
        {
            SetEffectCanvasColor(runtimeModel.SwayColor);


            // If the model has no hacked effect prefab, myHackedPFX stays null. HackMe checks the
            // same model field before calling Play.
            if (runtimeModel.BeingHackedPFX != null)
            {
                GameObject instPFX = Instantiate(runtimeModel.BeingHackedPFX, this.transform.position, this.transform.rotation);
                instPFX.transform.SetParent(this.transform);
                instPFX.transform.localRotation = Quaternion.identity;
                // The prefab is expected to carry its ParticleSystem on its first child.
                myHackedPFX = instPFX.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
            }

            base.Start();
        }

        private void OnDisable()
        {
            
        }

        private void OnEnable()
        {
            
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Controller.OnDetectActor -= OnDetectActor;
            OnNodeReached -= onNodeReached;
        }

        void onNodeReached(INode node) 
        {
            nodeReached = true;
            PathMove();
        }

        /// <summary>
        /// Returns more rays the closer the player is, and always an even count. Example with
        /// RayFanCount 8, MaxRayFanCount 30 and distance 27: InverseLerp(4, 50, 27) is 0.5, so the
        /// weight is 0.5 and the lerp gives 19, which is odd and becomes 20.
        /// </summary>
        int getAppropriateRayFanCount()
        {
            // MIN RAY COUNT -> MAX RAY COUNT
            int minRayCount = runtimeModel.RayFanCount;
            int maxRayCount = runtimeModel.MaxRayFanCount;

            float dist = getLazyDistanceToPlayer();

            // Check dist to player

            float minDist = 4f;
            float maxDist = 50f;

            // Inverted so that distances of 4 or less give weight 1 (max rays) and distances of 50
            // or more give weight 0 (min rays).
            float clampedDist = 1f - Mathf.InverseLerp(minDist, maxDist, dist);

            int targetRayCount = Mathf.RoundToInt(Mathf.Lerp(minRayCount, maxRayCount, clampedDist));

            // An odd result is raised by one, so an odd MaxRayFanCount can yield one ray more than
            // that maximum.
            if (targetRayCount % 2 == 1)
            {
                targetRayCount++;
            }
            return targetRayCount;
        }

        public override void Update()
        {

            Controller.IsInGame = isInGameState();

            int rayAmount = getAppropriateRayFanCount();


            // The vision mesh is rebuilt before the game-state check, so the cone keeps drawing
            // outside play while detection below does not run.
            Vector3[] hits = Controller.VisionMeshHits(MyTransform.gameObject, rayAmount).ToArray();
            Detector.UpdateHitPoints(hits);

            if (!isInGameState())
            {
                return;
            }

            if (Controller.IsWatching && !IsHacked)
            {
                Controller.RayFan(MyTransform.gameObject, rayAmount);
            }

            base.Update();
        }

        void AlarmNearbyActors(float radius, Vector3 target)
        {
            // Every sentinel returned within radius is turned toward the player's current position
            // over one second after a 0.6 second delay.
            List<IActor> allSentinels = ActorManager.Instance.getNearbySentinels(radius, MyTransform.position);
            foreach (IActor otherSentinel in allSentinels)
            {
                SentinelView sentinel = otherSentinel as SentinelView;
                Debug.Log("ENGAGE");
                sentinel.Engage(1f, GameView.Instance.Player.transform.position, 0.6f);
            }
        }

        /// <summary>
        /// Cancels any running turn before starting a new one, so only one coroutine rotates the
        /// sentinel. With no delay, the Engage trigger fires at once. With a delay, engageRoutine
        /// fires it when the turn ends, e.g. delay 0.6 and dur 1 fire it about 1.6 seconds later.
        /// </summary>
        public void Engage(float dur, Vector3 target, float delay=0f)
        {
            if (delay == 0 && MyAnimator.ContainsParam("Engage"))
            {
                MyAnimator.SetTrigger("Engage");
            }

            

            if (engageRoutineObj != null)
            {
                StopCoroutine(engageRoutineObj);
            }
            engageRoutineObj = engageRoutine(dur, target, delay);
            StartCoroutine(engageRoutineObj);
        }

        private IEnumerator engageRoutine(float duration, Vector3 target, float delay=0f)
        {


            if (delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }

            // Pitch and roll are zeroed, so the sentinel only turns about the vertical axis.
            Vector3 dir = target - transform.position;
            Vector3 newRot = Quaternion.LookRotation(dir).eulerAngles;
            newRot.x = 0f;
            newRot.z = 0f;
            Quaternion nRot = Quaternion.Euler(newRot);
            // The start rotation is taken after the delay, so the turn begins from wherever the
            // sentinel faces then.
            Quaternion startRot = transform.rotation;
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                float nT = Mathf.InverseLerp(0, duration, t);
                transform.rotation = Quaternion.Lerp(startRot, nRot, nT);
                yield return null;
            }

            if (delay != 0 && MyAnimator.ContainsParam("Engage"))
            {
                MyAnimator.SetTrigger("Engage");
            }
            // The loop stops before t reaches duration, so the final rotation is set exactly here.
            // A duration of zero or less skips the loop and snaps.
            transform.rotation = nRot;
            engageRoutineObj = null;
        }

        public void OnDetectActor()
        {
            // With the devmode pref above zero, detection does nothing at all.
            bool isDevMode = BFPlayerPrefs.GetInt("devmode") > 0 ? true : false;

            if (isDevMode) 
            {
                return;
            }

            Engage(1f, GameView.Instance.Player.transform.position);
            AlarmNearbyActors(10f, GameView.Instance.Player.transform.position);

            if (MyAnimator != null)
            {
                if (MyAnimator.ContainsParam("Walking"))
                {
                    MyAnimator.SetBool("Walking", false);
                }
            }

            // Listeners run before the game state switches to DIE_SCREEN.
            if (OnActorDetected != null)
            {
                OnActorDetected.Invoke();
            }


            GameView.Instance.SetGameState(gameObject.name, GameController.State.DIE_SCREEN);
        }

        /// <summary>
        /// The collider is ignored. Any detection from the base class goes through the same path as
        /// a ray or collision hit.
        /// </summary>
        public override void DetectActor(UnityEngine.Collider col)
        {
            OnDetectActor();
        }

        public override void ResetMe(bool hardReset = false)
        {
            if (engageRoutineObj != null)
            {
                StopCoroutine(engageRoutineObj);
            }

            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
                traversPathRoutine = null;
            }

            if (MyAnimator != null)
            {

                if (MyAnimator.ContainsParam("Walking"))
                {
                    MyAnimator.SetBool("Walking", false);
                }

                if (MyAnimator.ContainsParam("Engage"))
                {
                    MyAnimator.SetBool("Engage", false);
                }

                if (MyAnimator.ContainsParam("Hack"))
                {
                    MyAnimator.SetBool("Hack", false);
                }
            }
                

            // After this, GameStart moves the index to 0 and its PathMove call advances to 1, so
            // with at least two nodes the first target is Path[1].
            currentPathPos = -1;
            transform.rotation = startRotation;
            base.ResetMe(hardReset);
        }

        public override void GameStart()
        {
            traversPathRoutine = PathMoveRoutine();
            currentPathPos += traversDir;
            PathMove();
        }


        /// <summary>
        /// Advances currentPathPos by traversDir, resolves the path ends by PathType, computes
        /// preview nodes and sends the controller to Path[currentPathPos].
        /// </summary>
        void PathMove()
        {
            // SKIP IF 0 POINTS
            if (Path.Length < 1)
            {
                return;
            }

            nodeReached = false;

            // STOP ROUTINE
            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
            }
            traversPathRoutine = null;


            traversPathRoutine = PathMoveRoutine();
            currentPathPos += traversDir;

            // SET PATHDIR
            if (currentPathPos > Path.Length - 1 || currentPathPos < 0)
            {
                // Reached only when the step left the valid range 0..Length-1.
                switch (PathType)
                {
                    case PathTypeEnum.LOOP:
                        currentPathPos = 0;
                        break;
                    // Example with 4 nodes: index 3 moving forward becomes 4, so the direction
                    // flips to -1 and the index becomes 2. Going back, 0 becomes -1, so the
                    // direction flips to 1 and the index becomes 1. The end nodes are not
                    // repeated.
                    case PathTypeEnum.PINGPONG:
                        StopCoroutine(traversPathRoutine);
                        traversPathRoutine = null;
                        if (currentPathPos >= Path.Length)
                        {
                            traversDir = -1;
                            currentPathPos = Path.Length - 2;
                        }
                        else if (currentPathPos <= 0)
                        {
                            traversDir = 1;
                            currentPathPos = 1;
                        }
                        break;
                    case PathTypeEnum.SINGLE_TRAVERS:
                        // The index stays past the end, so later calls step further out and return
                        // here again without moving.
                        StopCoroutine(traversPathRoutine);
                        // The guard stays at its last node.
                        return;
                    // Wraps like LOOP. It differs only in that the preview nodes below are not
                    // set.
                    case PathTypeEnum.LOOP_OUT:
                        currentPathPos = 0;
                        break;
                }
            }


            // Preview indices for the next two nodes after the current target, used to set
            // nextNode and nextNextNode.
            int nextIdx = currentPathPos; 
            int nextNextIdx = currentPathPos; 


            switch (PathType)
            {
                // Wraps to 0. With 3 nodes and current 2, next is 0 and next-next is 1.
                case PathTypeEnum.LOOP:
                    nextIdx++;
                    if (nextIdx > Path.Length - 1)
                    {
                        nextIdx = 0;
                    }

                    nextNextIdx = nextIdx + 1;
                    if (nextNextIdx > Path.Length - 1)
                    {
                        nextNextIdx = 0;
                    }


                    break;
                // Steps by traversDir and clamps to the ends. With 4 nodes, index 1 and direction
                // 1, next is 2 and next-next is 3.
                case PathTypeEnum.PINGPONG:
                    nextIdx += traversDir;
                    if (nextIdx > Path.Length - 1)
                    {
                        nextIdx = Path.Length - 2;
                    }
                    else if (nextIdx < 0)
                    {
                        nextIdx = 0;
                    }

                    if (currentPathPos == 1 && traversDir == 1)
                    {
                        nextIdx = 2;
                    }

                    

                    nextNextIdx = nextIdx + traversDir;
                    if (nextNextIdx > Path.Length - 1)
                    {
                        nextNextIdx = Path.Length - 2;
                    }
                    else if (nextNextIdx < 0)
                    {
                        nextNextIdx = 1;
                    }

                    break;
                case PathTypeEnum.SINGLE_TRAVERS:
                    break;
            }



            // For LOOP_OUT, SINGLE_TRAVERS or paths of two nodes or fewer, this method leaves
            // nextNode and nextNextNode untouched.
            if (PathType == PathTypeEnum.LOOP || PathType == PathTypeEnum.PINGPONG)
            {
                if (Path.Length > 2)
                {

                    nextNode = Path[nextIdx];
                    nextNextNode = Path[nextNextIdx];
                }
            }

            Controller.GoTo(Path[currentPathPos]);
        }

        /// <summary>
        /// Waits while the game is not in play or the sentinel is distracted, then sends it to the
        /// current path node.
        /// </summary>
        IEnumerator PathMoveRoutine()
        {
            while (!isInGameState() || IsDistracted)
            {
                yield return null;
            }
            Controller.GoTo(Path[currentPathPos]);
        }

        /// <summary>
        /// Touching the player counts as a detection, just like seeing it.
        /// </summary>
        public override void OnCollisionEnter(UnityEngine.Collision col)
        {
            PlayerView colActor = col.gameObject.GetComponent<PlayerView>();
            if (colActor != null)
            {
                OnDetectActor();
            }
        }

        public override void OnTriggerEnter(UnityEngine.Collider col)
        {
        }

        public override void UpdateVisuals()
        {
        }

        /// <summary>
        /// Unless byPassMarker is set, only a marked sentinel can be hacked. Hiding the sway then
        /// shrinks its watch distance to zero.
        /// </summary>
        public override void HackMe(bool byPassMarker=false)
        {
            if (!byPassMarker)
            {
                if (!IsMarked)
                {
                    return;
                }
            }

            if(runtimeModel.BeingHackedPFX != null)
            {
                myHackedPFX.Play();
            }
            base.HackMe(false);
            HideSway();
        }

        public override void UnhackMe()
        {
            base.UnhackMe();
            ShowSway();
        }

        /// <summary>
        /// The swayHidden flag makes repeated calls no-ops, so no second shrink routine starts
        /// while one is running.
        /// </summary>
        public override void HideSway()
        {
            if (swayHidden)
            {
                return;
            }
            swayHidden = true;
            StartCoroutine(HideDetectorRoutine());
        }

        public override void ShowSway()
        {
            if (!swayHidden)
            {
                return;
            }
            swayHidden = false;
            StartCoroutine(ShowDetectorRoutine());
        }

        /// <summary>
        /// Eases the watch distance from its current value to 0 over SwayHideDuration. Example with
        /// duration 0.5: at t 0.25 the curve is sampled at 0.5. The final assignment sets the exact
        /// end value, because the loop exits before t reaches the duration.
        /// </summary>
        IEnumerator HideDetectorRoutine()
        {
            float startScale = currentWatchDistance;
            float endScale = 0f;

            for (float t = 0f; t < runtimeModel.SwayHideDuration; t += Time.deltaTime)
            {
                float nValue = Mathf.InverseLerp(0f, runtimeModel.SwayHideDuration, t);
                float easeVal = runtimeModel.SwayTransitionEasing.Evaluate(nValue);

                currentWatchDistance = Mathf.Lerp(startScale, endScale, easeVal);

                yield return null;
            }
            currentWatchDistance = endScale;

            yield break;
        }

        /// <summary>
        /// Grows from 0, not from the current value, up to the model's WatchDistance, using the
        /// same duration and curve as the hide.
        /// </summary>
        IEnumerator ShowDetectorRoutine()
        {
            float startScale = 0f;
            float endScale = runtimeModel.WatchDistance;

            for (float t = 0f; t < runtimeModel.SwayHideDuration; t += Time.deltaTime)
            {
                float nValue = Mathf.InverseLerp(0f, runtimeModel.SwayHideDuration, t);
                float easeVal = runtimeModel.SwayTransitionEasing.Evaluate(nValue);

                currentWatchDistance = Mathf.Lerp(startScale, endScale, easeVal);

                yield return null;
            }
            currentWatchDistance = endScale;

            yield break;
        }

        /// <summary>
        /// Editor view of the path: a cube at each node, a segment between consecutive nodes, and a
        /// closing segment for LOOP and LOOP_OUT. The colour is magenta only for LOOP.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (Path.Length > 0)
            {
                Vector3 lineOffset = new Vector3(0f, 0.15f, 0f);
                Color lineCol = Color.yellow;
                if (PathType == PathTypeEnum.LOOP)
                {
                    lineCol = Color.magenta;
                }

                for (int i = 0; i < Path.Length - 1; i++)
                {

                    Gizmos.color = lineCol;

                    Gizmos.DrawCube(Path[i].transform.position, new Vector3(0.4f, 0.4f, 0.4f));

                    Gizmos.DrawLine(Path[i].transform.position + lineOffset, Path[i + 1].transform.position + lineOffset);
                }
                Gizmos.DrawCube(Path[Path.Length - 1].transform.position, new Vector3(0.4f, 0.4f, 0.4f));

                if (PathType == PathTypeEnum.LOOP || PathType == PathTypeEnum.LOOP_OUT)
                {
                    Gizmos.DrawLine(Path[Path.Length - 1].transform.position + lineOffset, Path[0].transform.position + lineOffset);
                }
            }
        }

        /// <summary>
        /// Hides the route preview lines of the child SentinelMovementVisualizer. FadeIn shows them
        /// again.
        /// </summary>
        public override void FadeOut()
        {
            GetComponentInChildren<SentinelMovementVisualizer>().DisableNodeViz();
            base.FadeOut();
        }

        public override void FadeIn()
        {

            GetComponentInChildren<SentinelMovementVisualizer>().EnableNodeViz();
            base.FadeIn();
        }

        public enum PathTypeEnum
        {
            LOOP,
            PINGPONG,
            SINGLE_TRAVERS,
            LOOP_OUT,

        }
    }
}
