/*
 * Drives a security camera. Every frame it rebuilds the vision cone from the controller's ray fan,
 * which also runs detection. Then, while in game, not hacked and swaying, it rotates
 * VisualRotation. It uses a sine of PersonalTime to sweep back and forth, or a full turn per
 * SwayDuration when SwayRange reaches 360. At each end of the sweep it stops and resumes after
 * WaitTime. Hacking eases the watch distance to zero and unhacking eases it back. Detection sends
 * the game to the die screen unless the devmode pref is set.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Utils.Behaviours;
using Pausable = Utils.Behaviours.Pausable;

namespace Evdarel
{
    public class CameraView : ActorView<CameraModel, CameraController<CameraModel>>
    {
        /// <summary>
        /// These hold angles as fractions of 0 to 359 degrees; Update uses linearSway and
        /// linearCorrection to size the sweep.
        /// </summary>
        private float linearSway;
        private float linearFoV;
        private float linearSwayRange;
        private Vector3 newSwayRot;
        private bool swayHidden;
        private Coroutine swayRoutine;
        /// <summary>
        /// Holds which end the sweep is heading for. CCW waits for the sine to pass 0.99, and CW
        /// waits for it to fall below -0.99.
        /// </summary>
        private SwayDir CurrentSwayDir;

        public System.Action OnActorDetected;

        private bool isSwaying => Controller.IsSwaying;
        public Transform VisualRotation;
        private DetectorRangeMesh DetectorRange;
        private DetectorMesh Detector;
        public Material DetectorMaterial;
        public Material DetectorRangeMaterial;
        private float linearCorrection;
        /// <summary>
        /// Phase offset for the sweep; ResetMe turns it into the starting PersonalTime.
        /// </summary>
        [Range(-1, 1)] public float NormalizedSwayOffset;
        private RendererCollector rc;
        public enum SwayDir
        {
            CW,
            CCW
        }

        private AudioSource turnSFX;
        private float sin;
        private ParticleSystem myPS;

        public override void Awake()
        {
            gameObject.layer = 10;
            base.Awake();
            myPS = GetComponentInChildren<ParticleSystem>();
            // linearCorrection depends on the ray fan count at this moment, which comes from the
            // distance to the player, and it is not recomputed later.
            SetUpSways();
            Controller.OnDetectActor += OnDetectActor;
            Controller.NormalizedSwayOffset = NormalizedSwayOffset;
            SetUpDetectorMesh();
            SetUpDetectorRangeMesh();

            // Only audio sources are paused by this Pausable; the animator, rigidbody and
            // behaviours keep running.
            var component = gameObject.AddComponent<Pausable>();
            component.PauseAnimator = false;
            component.PauseAudioSource = true;
            component.PauseRigidbody = false;
            component.PauseMonoBehaviours = false;

            rc = GetComponent<RendererCollector>();
            if (rc == null)
            {
                Debug.LogWarning(gameObject.name + " has no RendererCollector attached.");
            }
        }

        public override void Start()
        {
            SetEffectCanvasColor(runtimeModel.SwayColor);
            base.Start();
        }

        void SetUpDetectorMesh()
        {
            var go = new GameObject("Detector_Cam");
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            Detector = go.AddComponent<DetectorMesh>();
            Detector.SetOwner(this, DetectorMaterial);
            go.transform.SetParent(transform, true);
        }

        void SetUpDetectorRangeMesh()
        {
            var go = new GameObject("Detector_Range_Cam");
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            DetectorRange = go.AddComponent<DetectorRangeMesh>();
            DetectorRange.SetOwner(this, DetectorRangeMaterial);
            // The range outline is built once here from 13 points around VisualRotation's forward
            // at Awake, and this file never updates it again.
            var hits = Controller.SwayRangeMeshHits(VisualRotation.gameObject, 12);
            DetectorRange.UpdateHitPoints(hits, false);
            go.transform.SetParent(transform, true);
        }

        void SetUpSways()
        {
            // Worked example: with FoV 45, SwayRange 90 and a fan of 10 rays, linearSway is 45/359
            // ≈ 0.125. linearCorrection is InverseLerp(0, 90, 45/8) = 0.0625.
            linearFoV = Mathf.InverseLerp(0, 359, runtimeModel.FieldOfView);
            linearSwayRange = Mathf.InverseLerp(0, 359, runtimeModel.SwayRange);
            linearSway = Mathf.InverseLerp(0, 359, runtimeModel.SwayRange - runtimeModel.FieldOfView);
            linearCorrection = Mathf.InverseLerp(0, runtimeModel.SwayRange,
                runtimeModel.FieldOfView / (getAppropriateRayFanCount() - 2));
        }

        private void OnDisable()
        {
        }

        private void OnEnable()
        {
        }
        /// <summary>
        /// The isVisible guard keeps repeated calls from restarting the particles; the range mesh
        /// is shown only while visible.
        /// </summary>
        public override void FadeIn()
        {
            if (isVisible) return;
            myPS.Play();
            base.FadeIn();
            DetectorRange.gameObject.SetActive(true);
        }

        public override void FadeOut()
        {
            if (!isVisible) return;
            myPS.Stop();
            base.FadeOut();
            DetectorRange.gameObject.SetActive(false);
        }

        private IEnumerator FadeTransparentOutRoutine(float duration)
        {
            var startColor = rc.Meshes[0].material.color;
            var endColor = startColor;
            endColor.a = 0;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                var normTime = Mathf.InverseLerp(0f, duration, t);
                var val = runtimeModel.FadeEasing.Evaluate(normTime);
                foreach (var meshRenderer in rc.Meshes)
                {
                    meshRenderer.material.color = Color.Lerp(startColor, endColor, val);
                }

                yield return null;
            }

            foreach (var meshRenderer in rc.Meshes)
            {
                meshRenderer.material.color = endColor;
            }
        }

        private IEnumerator FadeTransparentInRoutine(float duration)
        {
            var startColor = rc.Meshes[0].material.color;
            var endColor = startColor;
            endColor.a = 1;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                var normTime = Mathf.InverseLerp(0f, duration, t);
                var val = runtimeModel.FadeEasing.Evaluate(normTime);

                foreach (var meshRenderer in rc.Meshes)
                {
                    meshRenderer.material.color = Color.Lerp(startColor, endColor, val);
                }

                yield return null;
            }

            foreach (var meshRenderer in rc.Meshes)
            {
                meshRenderer.material.color = endColor;
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            Controller.OnDetectActor -= OnDetectActor;
        }

        /// <summary>
        /// PersonalTime becomes the sine's phase times SwayDuration. An offset of 0.5 with a
        /// duration of 1 starts at phase 1 radian, where sin ≈ 0.84, most of the way toward one
        /// end.
        /// </summary>
        public override void ResetMe(bool hardReset = false)
        {
            Controller.StopSway();

            Controller.PersonalTime = NormalizedSwayOffset * runtimeModel.SwayDuration * 2;
            base.ResetMe(hardReset);
        }

        public override void GameStart()
        {
            // Each game starts heading toward the positive end of the sine.
            CurrentSwayDir = SwayDir.CCW;
            if (runtimeModel.SwayOnStart)
                Controller.StartSway();
        }

        public void OnDetectActor()
        {
            var devmode = BFPlayerPrefs.GetInt("devmode", 0) > 0;
            if (devmode) return;
            OnActorDetected?.Invoke();
            // The camera's object name is passed along with the die-screen state.
            GameView.Instance.SetGameState(gameObject.name, GameController.State.DIE_SCREEN);
        }

        public override void UpdateVisuals()
        {
        }

        public override void DetectActor(Collider col)
        {
            OnDetectActor();
        }

        /// <summary>
        /// Fewer rays are used when far from the player. With RayFanCount 5 and MaxRayFanCount 20,
        /// a distance of 4 or less gives 20, and 50 or more gives 5, which is raised to 6 because
        /// odd results are raised by one.
        /// </summary>
        int getAppropriateRayFanCount()
        {
            var min = runtimeModel.RayFanCount;
            var max = runtimeModel.MaxRayFanCount;
            var dist = getLazyDistanceToPlayer();
            var inv = 1f - Mathf.InverseLerp(4, 50, dist);
            var val = Mathf.RoundToInt(Mathf.Lerp(min, max, inv));
            if (val % 2 == 1) val++;
            return val;
        }

        public override void Update()
        {
            base.Update();
            // IsInGame is set before the fan is cast, so detection sees this frame's state. The
            // cone and detection update even when the early returns below skip the sway.
            Controller.IsInGame = isInGameState();
            var hits = Controller.VisionMeshHits(VisualRotation.gameObject, getAppropriateRayFanCount());
            Detector.UpdateHitPoints(hits, false);
            if (!isInGameState()) return;
            if (IsHacked) return;


            if (!isSwaying) return;

            var personalTime = Controller.PersonalTime;
            // The sine uses PersonalTime from before this frame's increment.
            sin = Mathf.Sin(personalTime / runtimeModel.SwayDuration);

            Controller.PersonalTime += Time.deltaTime;
            if (runtimeModel.SwayRange < 360)
            {
                // At the positive end the direction flips, and time snaps to exactly π/2 of the
                // phase so sin is 1. The sweep then pauses. Returning here skips the rotation, so
                // the pose from the last frame is held.
                if (sin > .99f && CurrentSwayDir == SwayDir.CCW)
                {
                    CurrentSwayDir = SwayDir.CW;
                    Controller.PersonalTime = Mathf.PI * 0.5f * runtimeModel.SwayDuration;
                    ReEnableIn(runtimeModel.WaitTime);
                    return;
                }

                // This is the mirror case at the negative end, with time snapped to -π/2 of the
                // phase.
                if (sin < -.99f && CurrentSwayDir == SwayDir.CW)
                {
                    CurrentSwayDir = SwayDir.CCW;
                    Controller.PersonalTime = -((Mathf.PI * 0.5f) * runtimeModel.SwayDuration);
                    ReEnableIn(runtimeModel.WaitTime);
                    return;
                }


                // π times Rad2Deg is 180, so the amplitude is about (SwayRange − FoV)/2 scaled by
                // 360/359 and by 1 + linearCorrection. With the example values that is 22.56 ×
                // 1.0625 ≈ 24 degrees.
                newSwayRot.z = sin * Mathf.PI * linearSway * Mathf.Rad2Deg *
                               (1 + linearCorrection);
            }


            if (VisualRotation != null)
            {
                var rot = Vector3.zero;
                if (runtimeModel.SwayRange < 360)
                {
                    // The Euler round trip wraps the angle into 0 to 360. The negated z becomes a
                    // turn about local y, and the other axes are zeroed.
                    rot = Quaternion.Euler(newSwayRot).eulerAngles;
                    rot.y = rot.z * -1;
                    rot.x = 0;
                    rot.z = 0;
                }
                else
                {
                    // For a full spin, a SwayDuration of 4 and a PersonalTime of 5 give a cyclical
                    // time of 1 and a turn of 90 degrees. A negative time gives a negative
                    // remainder, which InverseLerp clamps to 0.
                    var cyclicalTime = Controller.PersonalTime % runtimeModel.SwayDuration;
                    rot.y = Mathf.InverseLerp(0, runtimeModel.SwayDuration, cyclicalTime) * 360;
                }

                VisualRotation.transform.localRotation = Quaternion.Euler(rot);
            }
        }

        /// <summary>
        /// This stops the sweep and schedules its restart after timeTo seconds. Update returns
        /// early while not swaying, so the camera holds still until then.
        /// </summary>
        void ReEnableIn(float timeTo)
        {
            fadeSFXOut();
            var PersonalTime = Controller.PersonalTime;
            var sin = Mathf.Sin(PersonalTime / runtimeModel.SwayDuration);
            newSwayRot.z = sin * Mathf.PI * linearSway * Mathf.Rad2Deg +
                           runtimeModel.FieldOfView * .5f;
            Controller.StopSway();
            StartCoroutine(ReEnableInRoutine(timeTo));
        }

        IEnumerator ReEnableInRoutine(float timeTo)
        {
            // WaitForSeconds counts scaled time, so the wait stretches or freezes with
            // Time.timeScale.
            yield return new WaitForSeconds(timeTo);
            Controller.StartSway();
            fadeSFXIn();
        }

        public override void HideSway()
        {
            if (swayHidden) return;
            // The flag turns at once and the other transition stops, so an unhack or a new hack
            // within SwayHideDuration reverses the one still running.
            swayHidden = true;
            if (swayRoutine != null) StopCoroutine(swayRoutine);
            swayRoutine = StartCoroutine(HideDetectorRoutine());
        }

        public override void ShowSway()
        {
            if (!swayHidden) return;
            swayHidden = false;
            Debug.Log("hiding cnacle");

            if (swayRoutine != null) StopCoroutine(swayRoutine);
            swayRoutine = StartCoroutine(ShowDetectorRoutine());
        }

        /// <summary>
        /// The distance is read live by the controller's raycasts, so both the cone and detection
        /// range shrink with it. Time advances after the yield, so the first frame uses norm 0. A
        /// SwayHideDuration of 0 skips the loop and sets 0 at once.
        /// </summary>
        private IEnumerator HideDetectorRoutine()
        {
            float startDistance = runtimeModel.WatchDistance;
            float endDistance = 0;
            var time = 0f;
            while (time < runtimeModel.SwayHideDuration)
            {
                var norm = Mathf.InverseLerp(0, runtimeModel.SwayHideDuration, time);
                var easing = runtimeModel.SwayTransitionEasing.Evaluate(norm);
                runtimeModel.WatchDistance = Mathf.Lerp(startDistance, endDistance, easing);
                yield return null;
                time += Time.deltaTime;
            }

            runtimeModel.WatchDistance = endDistance;
        }

        private IEnumerator ShowDetectorRoutine()
        {
            // Starting from the current value lets a show reverse a hide halfway without jumping.
            float startDistance = runtimeModel.WatchDistance;
            // Restores from the asset's Model value, since runtimeModel was reduced toward zero.
            float endDistance = Model.WatchDistance;
            var time = 0f;
            while (time < runtimeModel.SwayHideDuration)
            {
                var norm = Mathf.InverseLerp(0, runtimeModel.SwayHideDuration, time);
                var easing = runtimeModel.SwayTransitionEasing.Evaluate(norm);
                runtimeModel.WatchDistance = Mathf.Lerp(startDistance, endDistance, easing);
                yield return null;
                time += Time.deltaTime;
            }

            runtimeModel.WatchDistance = endDistance;
        }

        #region Hacking

        /// <summary>
        /// Unmarked cameras ignore the hack unless byPassMarker is set. The base always receives
        /// false, and the cone starts shrinking before the base runs.
        /// </summary>
        public override void HackMe( bool byPassMarker = false)
        {
            if (!byPassMarker && !IsMarked) return;
            HideSway();
            base.HackMe(false);
        }

        public override void UnhackMe()
        {
            // The base unhack runs first, and then the cone grows back.
            base.UnhackMe();
            ShowSway();
        }

        #endregion Hacking
    }
}
