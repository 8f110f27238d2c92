/*
 * Drives a Cinemachine virtual camera found among this object's children: during the sneak-peek
 * state, horizontal swipe deltas from SwipeDetection shift its tracking offset, and on each scene
 * load a camera flagged IsCutCam is handed to CameraManager and hidden, except in build index 8.
 * Event handlers are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Evdarel.CameraManagement;
using Evdarel;

public class VirtualCamera : MonoListener
{

    public bool IsInitalCamera = false;
    public bool IsCutCam = false;

    private Cinemachine.ICinemachineCamera myVirtualCamera;

    private bool isSwiping;
    public enum SneekPeakPositionEnum { NONE, LEFT, RIGHT }
    public SneekPeakPositionEnum SneekPeakPosition;
    public float MoveFactor = 0.01f;

    void Awake()
    {
        myVirtualCamera = GetComponentInChildren<Cinemachine.ICinemachineCamera>();
    }

    void Start()
    {
        SwipeDetection.OnSwipeStarted += onSwipeStarted;
        SwipeDetection.OnSwipeEnded += onSwipeEnded;
        SceneManager.sceneLoaded += onLevelLoaded;
    }


    public void OnDestroy()
    {
        SwipeDetection.OnSwipeStarted -= onSwipeStarted;
        SwipeDetection.OnSwipeEnded -= onSwipeEnded;
        SceneManager.sceneLoaded -= onLevelLoaded;
    }


    void onLevelLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        int sceneIndex = SceneManager.GetActiveScene().buildIndex;
        if (sceneIndex != 8 && IsCutCam == true)
        {
            CameraManager.RegisterCutCam(this.gameObject);
            // Child 0 is made active while this object is inactive, so it shows only once this
            // object is activated again.
            this.gameObject.SetActive(false);
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    void onSwipeStarted(Vector2 e)
    {
        // The events are static and reach every VirtualCamera, so inactive ones ignore them.
        if (!this.gameObject.activeInHierarchy)
            return;
        if (GameView.Instance.CurrentState == GameController.State.SNEAKPEEK_STATE)
        {
            isSwiping = true;

            float shift = 0f;
            switch (SneekPeakPosition)
            {
                case SneekPeakPositionEnum.LEFT:
                    shift = -1f;
                    break;
                case SneekPeakPositionEnum.RIGHT:
                    shift = 1f;
                    break;
                case SneekPeakPositionEnum.NONE:
                    Debug.LogWarning(this.gameObject.name + "seems to be a SneekPeak Camera but has no Position defined.");
                    break;
                default:
                    break;
            }
            // e is the total delta from the gesture start, so the offset is replaced, not
            // accumulated. Example: e.x 200 with MoveFactor 0.01 gives (2, 0, -2) for RIGHT, (2,
            // 0, 2) for LEFT and (2, 0, 0) for NONE.
            Vector3 moveShift = new Vector3(e.x * MoveFactor, 0, e.x * -MoveFactor * shift);
            myVirtualCamera.TransposerTrackingOffset = moveShift;
        }
    }

    void onSwipeEnded(Vector2 e)
    {
        if (!this.gameObject.activeInHierarchy)
            return;
        if (GameView.Instance.CurrentState == GameController.State.SNEAKPEEK_STATE)
        {
            // The tracking offset is left where it was when the swipe ends.
            isSwiping = false;
        }
    }
}
