/*
 * Switches between scene virtual cameras, runs two-finger pinch zoom on the active one, and
 * applies post-processing presets. ChangeTo runs one switch coroutine at a time. The switch
 * deactivates the current camera, optionally shows the static CutCamera, waits two frame ends,
 * activates the new camera, caches its CinemachineVirtualCamera and notifies OnCameraChanged. The
 * field of view the new camera has on arrival becomes its zoom-out limit and is written back when
 * the camera is left. Awake starts with post-processing off; on each scene load the camera list
 * and the Cinemachine runtime object are looked up again and the battery-mode preset is applied.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;
using System.Linq;
using System;
using UnityEngine.Rendering.PostProcessing;

namespace Evdarel.CameraManagement {
    public class CameraManager : MonoListener {
        //FOV to zoom to
        public float MinFOV = 10.0f;
        [Range(0, 1)]
        public float ZoomDampening = 0.5f;
        public float perspectiveZoomSpeed = 0.1f;
        /// <summary>
        /// Upper clamp for pinch zoom; changeTo replaces it with each newly active camera's field
        /// of view.
        /// </summary>
        private float currentMaxFOV = 40f; //fov at which zoom gets deactivated for phone

        public static CameraManager Instance;

        //one liner to have direct access to inital camera
        public GameObject InitalCamera => virtualCameras.ToList().Find(vc => vc.IsInitalCamera).gameObject;

        private GameObject cameraBefore;

        /// <summary>
        /// Filled by getAllVirtualCameras in Start and on each scene load. InitalCamera takes the
        /// first entry flagged IsInitalCamera, so at least one flagged camera must be in the array.
        /// </summary>
        private VirtualCamera[] virtualCameras;

        /// <summary>
        /// Receives the ICinemachineCamera found under the camera just made current, after both
        /// ChangeTo and RevertToOriginal.
        /// </summary>
        public static System.Action<ICinemachineCamera> OnCameraChanged;

        public static System.Action OnCameraInitalized;

        //cut camera
        public static GameObject CutCamera;

        private GameObject currentCamera;
        private GameObject cinemachineCam; //cinemachine brain

        //fading death cam backdrop
        public GameObject DeathCamera;

        /// <summary>
        /// The field is static, so the object registered last is the one shown during instant
        /// switches.
        /// </summary>
        public static void RegisterCutCam(GameObject cutCam) {
            CutCamera = cutCam;
        }

        public GameObject CurrentCamera {
            get { return currentCamera; }
        }

        public GameObject CinemachineCam {
            get { return cinemachineCam; }
        }

        //always take one of zoom left and right and normalize value across both
        int pinchToZoom = -1; //0 default, 1 left, 2 right
        GameObject zoomIndication;
        UnityEngine.UI.Slider zoomSlider;

        CinemachineVirtualCamera currentVCam;



        /// <summary>
        /// Zoom amount from 0 (at currentMaxFOV) to 1 (at MinFOV), written to the zoom slider.
        /// </summary>
        float zoomL = 0.0f;

        /// <summary>
        /// Pinch zoom needs exactly two touches, the setting above 0 and DebugManager's cheat mode
        /// off. It also needs a camera switch to have finished, so that currentVCam is set.
        /// </summary>
        void Update() {
            // Pinch to Zoom
            if (Input.touchCount == 2) {
                // -1 means the setting has not been read for the current gesture. It is read from
                // BFPlayerPrefs when two touches appear and returns to -1 as soon as the touch
                // count is anything other than two.
                if (pinchToZoom == -1) {
                    pinchToZoom = BFPlayerPrefs.GetInt("pinchtozoom", 0);
                }

                if (pinchToZoom > 0 && !DebugManager.Instance.CheatActivated) {
                    // Store both touches.
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                    // Find the difference in the distances between each frame.
                    float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                    // The difference is positive when the fingers move together, which raises the
                    // field of view and zooms out: distances of 300 then 200 give 100 × 0.1 = 10
                    // degrees added.
                    float current = currentVCam.m_Lens.FieldOfView + deltaMagnitudeDiff * perspectiveZoomSpeed;

                    // The result stays between MinFOV and currentMaxFOV, 10 and 40 by default.
                    current = Mathf.Clamp(current, MinFOV, currentMaxFOV);
                    currentVCam.m_Lens.FieldOfView = current;

                    // Maps the clamped field of view to 0..1, inverted: with limits of 10 and 40,
                    // a field of view of 25 gives 0.5, 40 gives 0 and 10 gives 1.
                    zoomL = 1 - Mathf.InverseLerp(MinFOV, currentMaxFOV, currentVCam.m_Lens.FieldOfView);

                    // The indicator child, when Start found one, is shown only while zoomed in and
                    // hidden again once zoom is back at zero.
                    if (zoomIndication != null && !zoomIndication.transform.GetChild(0).gameObject.activeInHierarchy && zoomL > 0) {
                        zoomIndication.transform.GetChild(0).gameObject.SetActive(true);
                    }
                    else if (zoomIndication != null && zoomIndication.transform.GetChild(0).gameObject.activeInHierarchy && zoomL == 0) {
                        zoomIndication.transform.GetChild(0).gameObject.SetActive(false);
                    }

                    if (zoomSlider != null) {
                        zoomSlider.value = zoomL;
                    }
                }
            }
            else
              {
                pinchToZoom = -1;
            }
        }

        private void Refresh() {
            StartCoroutine(RefreshRoutine(1));
        }

        /// <summary>
        /// Hides the first child of the initial camera for gap seconds and then shows it again;
        /// Refresh uses a one-second gap.
        /// </summary>
        private System.Collections.IEnumerator RefreshRoutine(float gap) {
            InitalCamera.transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(gap);
            InitalCamera.transform.GetChild(0).gameObject.SetActive(true);
        }

        /// <summary>
        /// A hard reset returns to the initial camera, and a soft one to the player's last camera
        /// when a player exists. Both switch instantly, so the cut camera covers the gap.
        /// </summary>
        public override void ResetMe(bool hardReset = false) {
            if (hardReset) {
                ChangeTo(InitalCamera, instantly: true);
            }
            else {
                if (GameView.Instance.Player != null) {
                    ChangeTo(GameView.Instance.Player.GetLastCamera(), instantly: true);
                }
            }
            base.ResetMe(hardReset);
        }

        /// <summary>
        /// Only the first instance is stored in Instance. The Cinemachine runtime object is looked
        /// up by name, so it must exist before this Awake; OnDestroy removes the sceneLoaded
        /// subscription.
        /// </summary>
        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }

            cinemachineCam = GameObject.Find("AUTOGEN_CinemachineRuntime").gameObject;

            UnityEngine.SceneManagement.SceneManager.sceneLoaded += onLevelLoaded;
            disablePostProcessing();
        }

        public void DisablePostProcessing() {
            disablePostProcessing();
        }

        /// <summary>
        /// Battery preset 1: volume and layer on, with ambient occlusion off.
        /// </summary>
        public void ResetPostProcessing() {
            Camera.main.gameObject.GetComponent<PostProcessVolume>().enabled = true;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().ambientOcclusion.enabled = false;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().enabled = true;
        }

        /// <summary>
        /// Battery preset 2: full post-processing plus scalable ambient occlusion with radius 0.4,
        /// medium quality and intensity 2.3.
        /// </summary>
        public void EnableAmbientOcclusion() {
            Camera.main.gameObject.GetComponent<PostProcessVolume>().enabled = true;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().ambientOcclusion.enabled = true;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().ambientOcclusion.mode = AmbientOcclusion.Mode.SAO;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().ambientOcclusion.scalableAO.radius = 0.4f;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().ambientOcclusion.scalableAO.quality = ScalableAO.Quality.Medium;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().ambientOcclusion.scalableAO.intensity = 2.3f;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().enabled = true;
        }

        /// <summary>
        /// Battery preset 0, and the state Awake starts in. Each post-processing method works on
        /// whatever Camera.main is at call time, and that camera must carry both post-processing
        /// components.
        /// </summary>
        private void disablePostProcessing() {
            Camera.main.gameObject.GetComponent<PostProcessVolume>().enabled = false;
            Camera.main.gameObject.GetComponent<PostProcessLayer>().enabled = false;
        }

        /// <summary>
        /// Caches the cameras and the zoom UI, then switches instantly to the initial camera.
        /// currentCamera is set first, so that camera is deactivated and then reactivated by the
        /// switch. OnCameraInitalized fires right away, before the switch coroutine has finished.
        /// </summary>
        private void Start() {
            getAllVirtualCameras();
            zoomIndication = GameObject.Find("Canvas_ZoomIndication");
            if (zoomIndication != null) {
                zoomSlider = zoomIndication.GetComponentInChildren<UnityEngine.UI.Slider>(includeInactive: true);
            }
            currentCamera = InitalCamera;
            ChangeTo(InitalCamera, instantly: true);
            if (OnCameraInitalized != null) OnCameraInitalized();
        }

        public void OnDestroy() {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onLevelLoaded;
        }

        /// <summary>
        /// Re-reads the pinch setting at game start, so a gesture already in progress uses the
        /// current value.
        /// </summary>
        public override void GameStart() {
            pinchToZoom = BFPlayerPrefs.GetInt("pinchtozoom", 0);
        }

        System.Collections.IEnumerator changeCamRoutine;

        /// <summary>
        /// Stops a switch that is still waiting, so only the latest request completes; the stopped
        /// switch may already have deactivated its old camera.
        /// </summary>
        public void ChangeTo(GameObject newCamera, bool instantly = false) {
            if (changeCamRoutine != null) StopCoroutine(changeCamRoutine);

            changeCamRoutine = changeTo(newCamera, instantly);
            StartCoroutine(changeCamRoutine);
        }

        /// <summary>
        /// The old camera is deactivated before the first yield and the new one activated after the
        /// second. newCamera must have its CinemachineVirtualCamera on its first child. A null
        /// newCamera skips the switch but still hides the zoom indicator and reads currentMaxFOV
        /// from the camera already current.
        /// </summary>
        public System.Collections.IEnumerator changeTo(GameObject newCamera, bool instantly = false) {
            // Pinch zoom ends with the switch: the camera left gets its own field of view back.
            if (currentVCam != null) currentVCam.m_Lens.FieldOfView = currentMaxFOV;
            if (newCamera != null) {
                if (currentCamera != null) {
                    cameraBefore = currentCamera;
                    currentCamera.SetActive(false);
                }

                // Instant switches show the cut camera over the two-frame gap; it is hidden again
                // once the new camera is active.
                if (instantly) {
                    if (CutCamera != null) CutCamera.SetActive(true);
                }

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                currentCamera = newCamera;
                newCamera.SetActive(true);
                currentVCam = newCamera.transform.GetChild(0).GetComponent<CinemachineVirtualCamera>();
                if (CutCamera != null) CutCamera.SetActive(false);
                if (OnCameraChanged != null) OnCameraChanged(currentCamera.GetComponentInChildren<ICinemachineCamera>());
            }

            if (zoomIndication != null && zoomIndication.transform.GetChild(0).gameObject.activeInHierarchy) {
                zoomIndication.transform.GetChild(0).gameObject.SetActive(false);
            }
            // Whatever field of view the new camera starts with becomes the zoom-out limit, so
            // pinch zoom cannot widen a camera beyond its starting view.
            currentMaxFOV = currentVCam.m_Lens.FieldOfView;
            changeCamRoutine = null;
        }

        //cheat mode can revert to main camera by keystroke
        public void RevertToOriginal() {
            // Swaps back to the previous camera only once: cameraBefore is cleared, so a second
            // call does nothing until another switch happens. Unlike ChangeTo this is immediate
            // and leaves currentVCam and the zoom limit unchanged.
            if (cameraBefore != null) {
                cameraBefore.SetActive(true);
                currentCamera.SetActive(false);

                currentCamera = cameraBefore;
                cameraBefore = null;
                if (OnCameraChanged != null) OnCameraChanged(currentCamera.GetComponentInChildren<ICinemachineCamera>());
            }
        }

        //presets can be switched between levels on the same scene
        private void onLevelLoaded(UnityEngine.SceneManagement.Scene theScene, UnityEngine.SceneManagement.LoadSceneMode loadMode) {
            // Runs on every scene load, additive ones included, so the preset and the camera list
            // follow the newest scene.
            checkPostProcessing();
            getAllVirtualCameras();
        }

        private void checkPostProcessing() {
            int preset = BFPlayerPrefs.GetInt("batterymode", 1); //set default value
            preset = BFPlayerPrefs.GetInt("batterymode", 0); //get from player prefs
            // 0 turns post-processing off, 1 restores it without ambient occlusion and 2 adds
            // ambient occlusion; any other value leaves the current setup.
            switch (preset) {
                case 0:
                    Instance.DisablePostProcessing();
                    break;
                case 1:
                    Instance.ResetPostProcessing();
                    break;
                case 2:
                    Instance.EnableAmbientOcclusion();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects, so the list holds only virtual cameras
        /// that are active at the time of the call.
        /// </summary>
        private void getAllVirtualCameras() {
            cinemachineCam = GameObject.Find("AUTOGEN_CinemachineRuntime").gameObject;
            virtualCameras = FindObjectsOfType(typeof(VirtualCamera)) as VirtualCamera[];
        }
    }
}
