/*
 * Drives a drone actor that either patrols with a scanning detector or carries cargo, moving along
 * the Path array one node at a time. Awake subscribes onNodeReached to the base OnNodeReached
 * event, so each arrival calls PathMove. PathMove advances currentPathPos by traversDir, wraps it
 * according to PathType and passes the next node to Controller.GoTo. For scanning drones, Update
 * sweeps ScanCamera with a sine wave, asks Controller.VisionMeshHits for ray hits and rebuilds the
 * Detector mesh from them. The controller's OnDetectActor event, or a trigger or collision with a
 * visible PlayerView, leads to OnDetectActor and the die screen. Delivery drones skip scanning and
 * exchange cargo through SendDrone, HoldDrone and GetCargo, which DronePickUpSpot calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evdarel
{
    public class DroneView : ActorView<DroneModel, DroneController<DroneModel>>
    {
        [Header("Drone Settings")]
        public PathTypeEnum PathType = PathTypeEnum.LOOP; // Should the Drone move always yoyo or loop?

        /// <summary>
        /// Ordered nodes the drone visits, indexed by currentPathPos; PathMove does nothing while
        /// this array is empty.
        /// </summary>
        public NodeView[] Path;

        private NodeView[] InterpolatedPath;

        private Vector3[] PosPath;

        public GameObject DummyNodePrefab;

        /// <summary>
        /// Index into Path of the node the drone is heading to. ResetMe sets it to -1 so that the
        /// increments in GameStart and PathMove land inside the array.
        /// </summary>
        private int currentPathPos;
        /// <summary>
        /// Step applied to currentPathPos on each PathMove, either 1 or -1; only the PINGPONG wrap
        /// changes it.
        /// </summary>
        private int traversDir = 1;
        /// <summary>
        /// Holds the PathMoveRoutine enumerator; PathMove and ResetMe stop and replace it.
        /// </summary>
        private IEnumerator traversPathRoutine = null;

        /// <summary>
        /// Raised by OnDetectActor before the game state switches to the die screen; it is not
        /// raised in dev mode.
        /// </summary>
        public System.Action OnActorDetected;

        /// <summary>
        /// One slot shared by FadeIn and FadeOut, so starting either fade stops the one still
        /// running and two coroutines never write alpha at once.
        /// </summary>
        private IEnumerator fadeRoutine = null;

        private MeshRenderer MRCone; // MeshRenderer of DetectionCone; will be be faded
        public GameObject DetectionCone; // Object wich visualises the detection cone

        private DistanceShaderPlayerData DSPD;

        private bool isOutOfScreen = false;

        private Vector3 lastPos;
        /// <summary>
        /// Displacement since lastPos in world units per frame, not per second; SwayChassi turns it
        /// into local axes to tilt the chassis.
        /// </summary>
        private Vector3 speed;

        [Header("Settings SwaySettings")]
        public bool Sway; // Leaft here for legacy reasons; use SwayStrength/Dampening instead
        public Transform SwayChassiTransform; // Chassi on which the Sway Effect should appear
        public Transform ScanCamera; // Camera which scans; will rotate with ScanRangeInDegrees and ScanSpeed
        /// <summary>
        /// Axis that Update's sine sweep turns ScanCamera around; every DetectorDirection case in
        /// Awake sets it to local Y.
        /// </summary>
        private Vector3 rotationAxis;
        /// <summary>
        /// Resting local rotation of ScanCamera for the chosen DetectorDirection; Update multiplies
        /// the sweep on top of it.
        /// </summary>
        private Quaternion rot;
        public Transform ScanOrigin; // If this is set the cone will start from this position instead of the actor position

        [Header("Detector Settings")]
        [Tooltip("If set to false, the Drone won't scan")]
        private DetectorMesh Detector; // Detectormesh wich shows the scan pattern // HIDDEN

        private DetectorMesh PotentialDetector; // Detectormesh wich shows the potential scan pattern if we would stay on this node // Not used yet

        public Material DetectorMaterial;

        public GameObject MyCargo
        {
            get
            {
                return myCargo;
            }
        }

        /// <summary>
        /// Per-drone phase added to ownTimer in the scan sine, so drones started together do not
        /// sweep in step.
        /// </summary>
        private float randomScanOffset = 0f;

        private bool holdDroneOnArrive = false;
        private bool waitingForCargo = false;
        private GameObject myCargo = null;

        /// <summary>
        /// Advances only in frames where Update passes the game-state and hack checks, so the scan
        /// sweep freezes, and does not jump, while paused or hacked.
        /// </summary>
        private float ownTimer;

        /// <summary>
        /// Builds the detector as a separate GameObject carrying a MeshFilter, a MeshRenderer and
        /// the DetectorMesh. Update then feeds it fresh points each frame through
        /// GenerateSimpleMesh.
        /// </summary>
        private void SetUpDetectorMesh()
        {
            if (runtimeModel.IsDeliveryDrone)
            {
                return; // We don't need a DetectorMesh on a DroneDelivery because it doesn't scan
            }

            GameObject go = new GameObject("Detector_Drone");
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();

            Detector = go.AddComponent<DetectorMesh>();
            Detector.SetOwner(this, DetectorMaterial);
        }

        public override void Awake()
        {
            base.Awake();
            gameObject.layer = 10; // 10 is our custom layer which will not see the Cones and Detectormeshes

            _ScanOrigin = ScanOrigin;

            randomScanOffset = Random.Range(0.1f, 123.2f);

            // Both subscriptions are removed again in OnDestroy; any new subscription here needs a
            // matching removal there.
            Controller.OnDetectActor += OnDetectActor;

            OnNodeReached += onNodeReached;

            // MRCone is only looked up for scanning drones with a DetectionCone; for the others it
            // stays null through the MRC calls below.
            if (!runtimeModel.IsDeliveryDrone && DetectionCone != null)
            {
                MRCone = DetectionCone.GetComponentInChildren<MeshRenderer>();
            }

            // Takes the cone renderer out of MRC and makes it the only entry of MRC.Exclude.
            MRC.Remove(MRCone);
            MRC.Exclude = new Renderer[1];
            MRC.Exclude[0] = MRCone;

            if (!runtimeModel.IsDeliveryDrone)
            {
                SetUpDetectorMesh();
            }

            // Setting up Pausing Settings for the actor
            Utils.Behaviours.Pausable mgp = gameObject.AddComponent<Utils.Behaviours.Pausable>();
            mgp.PauseAnimator = true;
            mgp.PauseAudioSource = true;
            mgp.PauseRigidbody = true;
            // MonoBehaviours are left running, so this script's Update still executes while
            // paused; its isInGameState check stops the scan logic.
            mgp.PauseMonoBehaviours = false;

            DSPD = gameObject.AddComponent<DistanceShaderPlayerData>();

            // Set up drone cone Mesh movement
            if (!runtimeModel.IsDeliveryDrone)
                Controller.SetConeMoveSettings(this);

            // Orients the scan camera once. For example, DOWN rolls it 90 degrees about Z and
            // RIGHT turns it 90 degrees about X, while the sweep axis stays local Y in every case.
            if (ScanCamera != null)
            {
                switch (runtimeModel.DetectorDirection)
                {
                    case DroneModel.DetectorDirectionEnum.FRONT:
                        rotationAxis = new Vector3(0f, 1f, 0f);
                        rot = Quaternion.Euler(0f, 0f, 0f);
                        break;
                    case DroneModel.DetectorDirectionEnum.BACK:
                        rotationAxis = new Vector3(0f, 1f, 0f);
                        rot = Quaternion.Euler(0f, 0f, 180f);
                        break;
                    case DroneModel.DetectorDirectionEnum.DOWN:
                        rotationAxis = new Vector3(0f, 1f, 0f);
                        rot = Quaternion.Euler(0f, 0f, 90f);
                        break;
                    case DroneModel.DetectorDirectionEnum.RIGHT:
                        rotationAxis = new Vector3(0f, 1f, 0f);
                        rot = Quaternion.Euler(90f, 0f, 0f);
                        break;
                    case DroneModel.DetectorDirectionEnum.LEFT:
                        rotationAxis = new Vector3(0f, 1f, 0f);
                        rot = Quaternion.Euler(-90f, 0f, 0f);
                        break;
                }

                // Sets the resting pose before the first Update, which later overwrites it with
                // rot times the sweep.
                ScanCamera.transform.localRotation = rot;
            }
        }

        public override void Start()
        {
            SetEffectCanvasColor(runtimeModel.ConeColor);

            if (DetectionCone != null)
            {
                // Renderer.material gives this renderer its own material instance, so each drone's
                // cone takes its own ConeColor without changing the shared asset.
                DetectionCone.GetComponent<MeshRenderer>().material.color = runtimeModel.ConeColor;
            }

            base.Start();
        }

        public override void Update()
        {
            speed = transform.position - lastPos;

            if (!runtimeModel.IsDeliveryDrone && MRCone != null && DetectionCone != null)
            {
                // Pushes the cone's world position into the cone material's _OwnerPos property
                // every frame.
                MRCone.material.SetVector("_OwnerPos", DetectionCone.transform.position);
            }

            base.Update();

            // Sway runs before the game-state and hack checks, so the chassis keeps settling even
            // when scanning is skipped.
            if (Sway)
                SwayChassi(speed);

            if (!isInGameState())
                return;

            if (IsHacked)
                return;

            ownTimer += Time.deltaTime;

            // Update DetectorMesh
            Transform origin = transform;

            if (Sway)
            {
                origin = SwayChassiTransform;
            }

            if (ScanOrigin != null)
            {
                origin = ScanOrigin;
            }

            if (!runtimeModel.IsDeliveryDrone)
            {
                // s swings between -1 and 1. With ScanRangeInDegrees 30 the camera sweeps plus or
                // minus 30 degrees about rotationAxis on top of rot. One full sweep takes 2π /
                // ScanSpeed seconds, for example about 3.14 s at ScanSpeed 2.
                float s = Mathf.Sin((randomScanOffset + ownTimer) * runtimeModel.ScanSpeed);
                ScanCamera.transform.localRotation = rot * Quaternion.Euler(rotationAxis * runtimeModel.ScanRangeInDegrees * s);

                // Requires ScanCamera to be set on every scanning drone, and the origin to hold the
                // four corners the scan rays start from, otherwise this throws each frame.
                Vector3[] points = Controller.VisionMeshHits(origin.gameObject, runtimeModel.RayFanCount, false).ToArray();
                // Rebuilds the visible detection shape from this frame's ray hit points.
                Detector.GenerateSimpleMesh(points);

                lastPos = transform.position;

                drawPotentialDetectionMesh();
            }
        }

        /// <summary>
        /// Called by a pick-up spot to hand cargo over. The cargo is parented to the drone and
        /// placed 0.9 local units below its pivot; it keeps its world rotation because SetParent
        /// preserves world pose by default. Both hold flags are cleared.
        /// </summary>
        public void SendDrone(Transform cargo)
        {
            myCargo = cargo.gameObject;
            myCargo.transform.SetParent(transform);
            myCargo.transform.localPosition = new Vector3(0.0f, -0.9f, 0.0f);
            holdDroneOnArrive = false;
            waitingForCargo = false;
        }

        /// <summary>
        /// Only sets the flag; a pick-up spot calls this when a drone enters its trigger.
        /// </summary>
        public void HoldDrone()
        {
            holdDroneOnArrive = true;
        }

        /// <summary>
        /// Clears both flags even when nothing is carried, then returns null in that case.
        /// Otherwise it detaches the cargo to the scene root and clears myCargo, so MyCargo reads
        /// null afterwards and the caller becomes the owner.
        /// </summary>
        public GameObject GetCargo()
        {
            holdDroneOnArrive = false;
            waitingForCargo = false;

            if(myCargo == null) // No cargo to return
            {
                return null;
            }

            GameObject toReturn = myCargo;
            toReturn.transform.SetParent(null);
            myCargo = null;

            return toReturn; // Return cargo to whoever asks for it
        }

        public override void TriggerNodeReached()
        {
            base.TriggerNodeReached();
        }

        // NOT IN USE
        private int getAppropriateRayFanCount()
        {
            int minResolution = runtimeModel.RayFanCount;
            int maxResolution = runtimeModel.MaxRayFanCount;

            float distance = getLazyDistanceToPlayer();
            float f = 1f - Mathf.InverseLerp(4f, 50f, distance);

            int res = Mathf.RoundToInt(Mathf.Lerp(minResolution, maxResolution, f));

            if (res % 2 == 1)
                res += 1;

            return res;
        }


        // move pivot (chassis) on which the sway effect should appear
        private void SwayChassi(Vector3 speed)
        {
            // Local per-frame velocity: x is sideways and drives the roll about Z, z is forward
            // and drives the pitch about X.
            Vector3 actorSpeed = transform.InverseTransformDirection(speed);
            Quaternion startQ = SwayChassiTransform.localRotation;

            Vector3 angle = Vector3.zero;

            // handle Z-Axis sway
            float zStrength = Mathf.InverseLerp(0f, runtimeModel.NodeMoveSpeed, Mathf.Abs(actorSpeed.x * runtimeModel.SwayStrengthZAxis / 10f));
            // InverseLerp clamps to 0..1. With NodeMoveSpeed 4, local x 0.05 and SwayStrengthZAxis
            // 10: 0.05 * 10 / 10 = 0.05, giving strength 0.0125 and a 1 degree roll of the 80
            // maximum. When NodeMoveSpeed is infinite, both strengths are 0.
            float xStrength = Mathf.InverseLerp(0f, runtimeModel.NodeMoveSpeed, Mathf.Abs(actorSpeed.z * runtimeModel.SwayStrengthXAxis / 10f));
            angle.x = Mathf.Lerp(0f, 80f, xStrength) * Mathf.Sign(actorSpeed.z);
            angle.z = Mathf.Lerp(0f, 80f, zStrength) * Mathf.Sign(actorSpeed.x);

            angle.y = 0f;

            // Blends toward the target tilt by (1 - SwayDampening / 100) * deltaTime per frame.
            // For example, dampening 50 at 60 fps moves about 0.8 percent of the way each frame,
            // and dampening 100 freezes the chassis.
            SwayChassiTransform.localRotation = Quaternion.Lerp(startQ, Quaternion.Euler(angle), (1f - runtimeModel.SwayDampening / 100f) * Time.deltaTime);

            // Strips any yaw the blend introduced, so the chassis only tilts and never turns
            // relative to the drone body.
            Vector3 angle_local = SwayChassiTransform.localRotation.eulerAngles;
            angle_local.y = 0f;
            SwayChassiTransform.localRotation = Quaternion.Euler(angle_local);
        }

        // NOT IN USE
        private NodeView[] CreateInterpolatedNodes(Vector3[] positions)
        {
            // Create interpolated Path
            Transform toParent;

            if (Path[0].myTransform.parent != null)
            {
                toParent = Path[0].myTransform.parent;
            }
            else
            {
                toParent = Path[0].myTransform;
            }

            List<NodeView> nViews = new List<NodeView>();

            GameObject go = new GameObject("DummyNodes");

            int i = 0;
            foreach (Vector3 pos in positions)
            {
                GameObject n = Object.Instantiate(DummyNodePrefab, pos, DummyNodePrefab.transform.rotation);

                n.transform.SetParent(go.transform, true);

                InterPolateDummyNode nod = n.GetComponent<InterPolateDummyNode>();

                nViews.Add(nod);

                i++;
            }

            for (int j = 0; j < nViews.Count - 1; j++)
            {
                nViews[j].AddConnectedNode(nViews[j + 1]);
            }

            return nViews.ToArray();
        }

        // NOT IN USE
        private Vector3[] PosFromPath()
        {
            List<Vector3> lP = new List<Vector3>();

            foreach (NodeView node in Path)
            {
                lP.Add(node.MyTransform.position);
            }

            return lP.ToArray();
        }

        private void OnDisable()
        {
        }

        private void OnEnable()
        {

        }

        /// <summary>
        /// Undoes the two subscriptions made in Awake.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            Controller.OnDetectActor -= OnDetectActor;
            OnNodeReached -= onNodeReached;
        }

        // Bind on current nodeview ar Position onNodeReached; will ignore the nextNode and go directly to PathMove
        private void onNodeReached(INode node)
        {
            nodeReached = true;
            PathMove();
        }

        public void OnDetectActor()
        {
            // Reads the devmode player pref on every detection; any value above 0 skips both the
            // OnActorDetected callback and the game-over.
            bool devMode = BFPlayerPrefs.GetInt("devmode", 0) > 0 ? true : false;
            if (devMode)
                return; // We don't want to die if we are at the Dev Level

            if (OnActorDetected != null)
                OnActorDetected();

            // Game OVER
            GameView.Instance.SetGameState(gameObject.name, GameController.State.DIE_SCREEN);
        }

        /// <summary>
        /// Stops the pending path routine and rewinds the index, so GameStart starts the count from
        /// -1 again.
        /// </summary>
        public override void ResetMe(bool hardReset = false)
        {
            if (traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
                traversPathRoutine = null;
            }

            currentPathPos = -1;

            base.ResetMe(hardReset);
        }

        public override void GameStart()
        {
            // With currentPathPos at -1 after ResetMe and traversDir 1, this step makes it 0, and
            // PathMove adds 1 again, so the first GoTo targets Path[1]; on a one-node Path, LOOP
            // wraps that back to 0.
            traversPathRoutine = PathMoveRoutine();

            currentPathPos += traversDir;
            PathMove();
        }

        /// <summary>
        /// Advances one node and issues the move. The early return covers an empty Path and the
        /// waitingForCargo flag. Replacing traversPathRoutine first means an earlier instance never
        /// runs alongside the new one.
        /// </summary>
        private void PathMove()
        {
            if (Path.Length < 1 || waitingForCargo)
            {
                return;
            }

            nodeReached = false;

            if(traversPathRoutine != null)
            {
                StopCoroutine(traversPathRoutine);
            }

            traversPathRoutine = null;
            traversPathRoutine = PathMoveRoutine();

            currentPathPos += traversDir;

            // For example, with five nodes the drone fades in while heading to Path[1] and fades
            // out while heading to Path[3]. With three nodes both conditions hit index 1, and
            // FadeOut, started second, replaces FadeIn through fadeRoutine.
            if(PathType == PathTypeEnum.LOOP_OUT)
            {
                //Fade in only if drone moves towards first node
                if (currentPathPos == 1)
                {
                    FadeIn(runtimeModel.DisappearDuration);
                    fadeSFXIn();
                }

                //Fade out only if drone moves towards last node
                if (currentPathPos == Path.Length - 2)
                {
                    FadeOut(runtimeModel.DisappearDuration);
                    fadeSFXOut();
                }

            }

            // Runs only when the index has stepped past either end of Path.
            if ( (currentPathPos > Path.Length - 1) || (currentPathPos < 0) )
            {
                // We have reached the end of our path
                switch (PathType)
                {
                    case PathTypeEnum.LOOP:
                        currentPathPos = 0;
                        break;

                    // With four nodes, stepping forward to index 4 turns the direction to -1 and
                    // targets Path[2], so Path[3] is not repeated. Stepping back to -1 turns it to
                    // 1 and targets Path[1].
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
                    // The index stays past the end, and the check after the switch returns before
                    // GoTo, so the drone remains at its last node.
                    case PathTypeEnum.SINGLE_TRAVERS:
                        StopCoroutine(traversPathRoutine);
                        break;
                    // Marks the drone as waiting for OffScreenWaitTime and sets the move speed to
                    // infinity for the hop back to Path[0].
                    case PathTypeEnum.LOOP_OUT:
                        HideForSeconds(runtimeModel.OffScreenWaitTime);
                        runtimeModel.NodeMoveSpeed = float.PositiveInfinity;
                        currentPathPos = 0;
                        break;
                }
            }
            else
            {
                // Every in-range step copies NodeMoveSpeed back from Model, undoing the infinity
                // set by the LOOP_OUT wrap.
                runtimeModel.NodeMoveSpeed = Model.NodeMoveSpeed;
            }

            if(currentPathPos >= Path.Length && PathType == PathTypeEnum.SINGLE_TRAVERS)
            {
                return;
            }

            Controller.GoTo(Path[currentPathPos], false);
        }

        /// <summary>
        /// Polls once per frame until the game is running and the drone is not distracted, then
        /// issues the GoTo for the current index.
        /// </summary>
        private IEnumerator PathMoveRoutine()
        {
            
            // If Drone has to move on Path wait until it is in game state to move

            while (!isInGameState() || IsDistracted)
            { yield return null; }

            Controller.GoTo(Path[currentPathPos], false);
        }

        private void HideForSeconds(float dur)
        {
            StartCoroutine(HideForSecondsRoutine(dur));
        }

        /// <summary>
        /// IsWaiting is true for the given number of seconds and false afterwards.
        /// </summary>
        private IEnumerator HideForSecondsRoutine(float duration)
        {
            IsWaiting = true;
            yield return new WaitForSeconds(duration);
            IsWaiting = false;
        }

        /// <summary>
        /// Physical contact with a PlayerView counts as detection only while that player's
        /// CanBeSeenByHuman is true; OnTriggerEnter below applies the same rule to trigger
        /// overlaps.
        /// </summary>
        public override void OnCollisionEnter(Collision col)
        {
            if (col.gameObject.GetComponent<PlayerView>() != null)
            {
                if (col.gameObject.GetComponent<PlayerView>().CanBeSeenByHuman)
                {
                    OnDetectActor();
                }
            }
        }

        public override void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.GetComponent<PlayerView>() != null)
            {
                if (col.gameObject.GetComponent<PlayerView>().CanBeSeenByHuman)
                {
                    OnDetectActor();
                }
            }
        }

        /// <summary>
        /// Unless byPassMarker is set, the hack only goes through when IsMarked is true; either way
        /// the base call receives false.
        /// </summary>
        public override void HackMe(bool byPassMarker = false)
        {
            if (!byPassMarker)
            {
                // We are about to hack this actor by player, but only if we are the currentVictum
                if (!IsMarked)
                {
                    // We don't want to attack
                    return;
                }
            }

            base.HackMe(false);
        }

        public override void UnhackMe()
        {
            base.UnhackMe();
        }

        public void FadeOut(float duration = 0.5f)
        {
            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
            }

            fadeRoutine = FadeOutRoutine(duration);
            StartCoroutine(fadeRoutine);
        }

        // FADE DRONE OUT
        private IEnumerator FadeOutRoutine(float duration)
        {
            float alpha = 1f;
            MRC.SetAlpha(alpha);
            yield return null;

            float timer = 0;
            while (timer < duration)
            {
                alpha = 1f - Mathf.InverseLerp(0, duration, timer);

                MRC.SetAlpha(alpha);

                yield return null;
                timer += Time.deltaTime;
            }

            MRC.SetAlpha(0f);
        }

        public void FadeIn(float duration = 0.5f)
        {
            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
            }

            fadeRoutine = FadeInRoutine(duration);
            StartCoroutine(fadeRoutine);
        }

        // FADE DRONE IN
        private IEnumerator FadeInRoutine(float duration)
        {
            float alpha = 0f;
            MRC.SetAlpha(alpha);
            yield return null;

            float timer = 0;
            while (timer < duration)
            {
                alpha = Mathf.InverseLerp(0, duration, timer);

                MRC.SetAlpha(alpha);

                yield return null;
                timer += Time.deltaTime;
            }

            MRC.SetAlpha(1f);
        }

        /// <summary>
        /// Lerp between a Vector3.one and Vector3.zero scale for the Cone of the Drone
        /// </summary>
        /// <returns></returns>
        private IEnumerator HideDetectionConeRoutine()
        {
            Vector3 startScale = DetectionCone.transform.localScale;
            Vector3 endScale = Vector3.zero;

            for (float t = 0f; t < runtimeModel.DisappearDuration; t += Time.deltaTime)
            {
                var lerpT = Mathf.InverseLerp(0f, runtimeModel.DisappearDuration, t);

                DetectionCone.transform.localScale = Vector3.Lerp(startScale, endScale, lerpT);

                yield return null;
            }

            DetectionCone.transform.localScale = endScale;
        }

        /// <summary>
        /// Lerps between a Vector3.zero and Vector3.one scale for the Cone of the Drone
        /// </summary>
        /// <returns></returns>
        private IEnumerator ShowDetectionConeRoutine()
        {
            Vector3 startScale = DetectionCone.transform.localScale;
            Vector3 endScale = Vector3.one;

            for (float t = 0f; t < runtimeModel.DisappearDuration; t += Time.deltaTime)
            {
                var lerpT = Mathf.InverseLerp(0f, runtimeModel.DisappearDuration, t);

                DetectionCone.transform.localScale = Vector3.Lerp(startScale, endScale, lerpT);

                yield return null;
            }

            DetectionCone.transform.localScale = endScale;
        }

        private void drawPotentialDetectionMesh()
        {
            Color myColor = Model.ConeColor;
            myColor.a = 1f;

            Vector3 forward = Vector3.zero;
            Vector3 up = transform.up;
            Vector3 right = transform.right;

            switch (Model.DetectorDirection)
            {
                case DroneModel.DetectorDirectionEnum.DOWN:
                    forward = transform.up * -1.0f;
                    up = transform.forward;
                    right = transform.right;
                    break;
                case DroneModel.DetectorDirectionEnum.FRONT:
                    forward = transform.forward;
                    up = transform.up;
                    right = transform.right;
                    break;
                case DroneModel.DetectorDirectionEnum.RIGHT:
                    forward = transform.right;
                    up = transform.up;
                    right = transform.forward * -1.0f;
                    break;
                case DroneModel.DetectorDirectionEnum.BACK:
                    forward = transform.forward * -1.0f;
                    up = transform.up;
                    right = transform.right * -1.0f;
                    break;
                case DroneModel.DetectorDirectionEnum.LEFT:
                    forward = transform.right * -1.0f;
                    up = transform.up;
                    right = transform.forward;
                    break;
            }

            float distanceToStart = Model.DetectorDistance;

            Vector3 startPos = transform.position + (distanceToStart - 0.25f) * forward;

            float halfFOV = (Model.AreaExtent.x / 2f);
            float radius = (Model.AreaExtent.y / 2f);

            var topLeftPoint = startPos - (right * halfFOV) + (up * radius);
            var topRightPoint = startPos + (right * halfFOV) + (up * radius);
            var bottomRightPoint = startPos + (right * halfFOV) - (up * radius);
            var bottomLeftPoint = startPos - (right * halfFOV) - (up * radius);

            var ps = new Vector3[4];
            ps[0] = topLeftPoint;
            ps[1] = topRightPoint;
            ps[2] = bottomRightPoint;
            ps[3] = bottomLeftPoint;
        }

        /// <summary>
        /// Shares the base rotationRoutine slot, so a new call cancels a rotation still in
        /// progress; the pick-up spot passes NodeMoveSpeed as speed.
        /// </summary>
        public virtual void RotateForPickUp(float speed, Quaternion pickupRot)
        {
            if (rotationRoutine != null)
            {
                StopCoroutine(rotationRoutine);
            }

            rotationRoutine = RotateForPickUpRoutine(speed,pickupRot);
            StartCoroutine(rotationRoutine);
        }

        public virtual IEnumerator RotateForPickUpRoutine(float speed, Quaternion pickupRot)
        {
            float duration = 0.5f;

            Quaternion startRot = MyTransform.rotation;
            Quaternion endRot = pickupRot;

            // Runs for a fixed 0.5 s. Quaternion.Lerp clamps its factor, so with speed 4 the end
            // rotation is reached at lerpT 0.25, about 0.125 s. With speed below 1 the rotation is
            // still short when the loop ends, and the final assignment snaps it.
            for (float t = 0; t < duration; t+= Time.deltaTime)
            {
                // While paused or distracted the routine waits here without advancing t, so the
                // turn resumes where it stopped.
                while (!isInGameState() || IsDistracted) { yield return null; }

                var lerpT = Mathf.InverseLerp(0f, duration, t);

                MyTransform.rotation = Quaternion.Lerp(startRot, endRot, lerpT * speed);

                yield return null;
            }

            MyTransform.rotation = endRot;
            rotationRoutine = null;

        }

        // Draw Editor Gizmos
        private void OnDrawGizmosSelected()
        {
            // Path nodes are drawn as cubes joined by lines. The colour is magenta for LOOP and
            // yellow otherwise, and LOOP and LOOP_OUT also draw the closing line back to Path[0].
            if (Path.Length > 0)
            {
                Vector3 grindEditNodeSize = new Vector3(0.4f, 0.4f, 0.4f);
                Vector3 height = new Vector3(0f, 0.15f, 0f);

                Color c = Color.yellow;

                if (PathType == PathTypeEnum.LOOP)
                    c = Color.magenta;

                for (int i = 0; i < Path.Length - 1; i++)
                {
                    Gizmos.color = c;
                    Gizmos.DrawCube(Path[i].transform.position, grindEditNodeSize);
                    Gizmos.DrawLine(Path[i].transform.position + height, Path[i + 1].transform.position + height);
                }

                Gizmos.DrawCube(Path[Path.Length - 1].transform.position, grindEditNodeSize);

                if (PathType == PathTypeEnum.LOOP || PathType == PathTypeEnum.LOOP_OUT)
                    Gizmos.DrawLine(Path[Path.Length - 1].transform.position + height, Path[0].transform.position + height);

            }
            
            Color myColor = Model.ConeColor;
            myColor.a = 1f;
            Gizmos.color = myColor;

            Vector3 forward = Vector3.zero;
            Vector3 up = transform.up;
            Vector3 right = transform.right;

            // Builds a local frame for the detector area. For example, DOWN aims forward along -up
            // and uses the drone's forward as the area's up.
            switch (Model.DetectorDirection)
            {
                case DroneModel.DetectorDirectionEnum.DOWN:
                    forward = transform.up * -1.0f;
                    up = transform.forward;
                    right = transform.right;
                    break;
                case DroneModel.DetectorDirectionEnum.FRONT:
                    forward = transform.forward;
                    up = transform.up;
                    right = transform.right;
                    break;
                case DroneModel.DetectorDirectionEnum.RIGHT:
                    forward = transform.right;
                    up = transform.up;
                    right = transform.forward * -1.0f;
                    break;
                case DroneModel.DetectorDirectionEnum.BACK:
                    forward = transform.forward * -1.0f;
                    up = transform.up;
                    right = transform.right * -1.0f;
                    break;
                case DroneModel.DetectorDirectionEnum.LEFT:
                    forward = transform.right * -1.0f;
                    up = transform.up;
                    right = transform.forward;
                    break;
            }

            float distanceToStart = Model.DetectorDistance;

            Vector3 startPos = transform.position + distanceToStart * forward;

            Vector3 midLeft;
            Vector3 midRight;

            // AreaExtent.x is the rectangle's width and y its height. For example, (4, 2) puts the
            // corners 2 units to either side and 1 unit above or below the centre,
            // DetectorDistance along forward.
            float halfFOV = (Model.AreaExtent.x / 2f);
            float radius = (Model.AreaExtent.y / 2f);

            var topLeftPoint = startPos - (right * halfFOV) + (up * radius);
            var topRightPoint = startPos + (right * halfFOV) + (up * radius);
            var bottomRightPoint = startPos + (right * halfFOV) - (up * radius);
            var bottomLeftPoint = startPos - (right * halfFOV) - (up * radius);

            // VERTICAL joins the midpoints of the left and right edges, giving a horizontal centre
            // line; any other value joins the top and bottom midpoints, giving a vertical one.
            if(Model.DetectorMoveDirection == DroneModel.DetectorMoveDirEnum.VERTICAL)
            {
                midLeft = (topLeftPoint + bottomLeftPoint) / 2f;
                midRight = (topRightPoint + bottomRightPoint) / 2f;
            }
            else
            {
                midLeft = (topLeftPoint + topRightPoint) / 2f;
                midRight = (bottomLeftPoint + bottomRightPoint) / 2f;
            }

            Gizmos.DrawLine(topLeftPoint, topRightPoint);
            Gizmos.DrawLine(topRightPoint, bottomRightPoint);
            Gizmos.DrawLine(bottomRightPoint, bottomLeftPoint);
            Gizmos.DrawLine(bottomLeftPoint, topLeftPoint);
            
            Gizmos.DrawLine(midLeft, midRight);
        }

        public enum PathTypeEnum
        {
            LOOP,       // Moves Node1 -> Node2 -> Node3 -> Node4 -> Node1 again
            PINGPONG,    // Moves Node1 -> Node2 -> Node3 -> Node4 -> Node3 -> Node2...
            SINGLE_TRAVERS, // Node1 -> Node2 -> Node3 -> Node4 then stop
            LOOP_OUT //Moves out of screen and waits for a fixed time before choosing a new path from Node1
            
        }
    }
}
