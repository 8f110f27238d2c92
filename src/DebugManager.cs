/*
 * Debug free-camera support. Turning CheatActivated on sets DebugMode to FREECAM and shows the
 * free-cam controls canvas. Update then keeps CameraManager's Cinemachine runtime object switched
 * off while virtual-stick events move and turn the main camera directly. Turning it off hides the
 * canvas and lets Update reactivate that object. Stick components hook their OnChange events into
 * the movement and rotation handlers through the Set methods, and the matching Unregister methods
 * remove them. The first Awake to run sets the static Instance.
 */
using UnityEngine;
using Evdarel.CameraManagement;

public class DebugManager : MonoBehaviour {
    public static DebugManager Instance;

    public enum DebugModeEnum {
        NONE,
        FREECAM
    }

    public DebugModeEnum DebugMode;

    private GameObject cinemachineCam;
    /// <summary>
    /// Cached main camera that every stick handler moves and turns; Awake fills it, and the
    /// CheatActivated setter fills it again when it is null.
    /// </summary>
    private GameObject cam; //needs to update
    private bool cheatActivated;

    private VirtualMiniStick LeftStick;
    private VirtualMiniStick RightStick;

    public BlinkController CheatVisualController;

    public float FastForwardFactor = 10;
    public float VirtualStickFactor = .4f;

    [Header("FreeCam Settings")]
    public float MoveSpeed = 10;
    public float LookSensitivity = 0.2f;

    /// <summary>
    /// The setter runs its side effects on every assignment, even when the value does not change.
    /// It looks the controls canvas up by name each time, so that object must exist and carry a
    /// UICanvas component.
    /// </summary>
    public bool CheatActivated {
        get {
            return cheatActivated;
        }
        set {

            cheatActivated = value;

            if (cheatActivated) {

                DebugMode = DebugModeEnum.FREECAM;

                if (cam == null) {
                    cam = Camera.main.gameObject;
                }

                GameObject.Find("Canvas_DebugFreeCamControls").GetComponent<UICanvas>().Show();
            }
            else {
                GameObject.Find("Canvas_DebugFreeCamControls").GetComponent<UICanvas>().Hide();

                DebugMode = DebugModeEnum.NONE;
            }
        }
    }

    /// <summary>
    /// Replaces any controller registered before.
    /// </summary>
    public void RegisterCheatVisualizer(BlinkController controller) {
        CheatVisualController = controller;
    }

    /// <summary>
    /// Each call adds another subscription, so registering the same stick twice moves the camera
    /// twice per change; UnregisterLeft removes one subscription.
    /// </summary>
    public void SetLeftStick(VirtualMiniStick stick) {
        stick.OnChange += ProcessStickMovement;
    }

    public void SetRightStick(VirtualMiniStick stick) {
        stick.OnChange += ProcessStickRotation;
    }

    public void UnregisterLeft(VirtualMiniStick stick) {
        stick.OnChange -= ProcessStickMovement;
    }

    public void UnregisterRight(VirtualMiniStick stick) {
        stick.OnChange -= ProcessStickRotation;
    }

    /// <summary>
    /// Only the first instance becomes Instance; a later one removes just this component, not its
    /// GameObject.
    /// </summary>
    void Awake() {
        //FORCE ONLY ONE INSTANCE ON GAMEVIEW

        if (Instance == null) {
            Instance = this;
        }
        else {
            Destroy(this);
        }

        cam = Camera.main.gameObject; //keep updated

    }

    /// <summary>
    /// Runs every frame whatever the cheat state, so CameraManager.Instance must exist by the first
    /// Update. The Cinemachine object is fetched lazily and toggled only when its active state
    /// differs from what the mode asks for.
    /// </summary>
    public void Update() {
        switch (DebugMode) {
            case DebugModeEnum.NONE:
                if (cinemachineCam == null) {
                    cinemachineCam = CameraManager.Instance.CinemachineCam;
                }

                if (!cinemachineCam.activeInHierarchy) {
                    cinemachineCam.SetActive(true);
                }

                break;

            case DebugModeEnum.FREECAM:
                if (cinemachineCam == null) {
                    cinemachineCam = CameraManager.Instance.CinemachineCam;
                }

                if (cinemachineCam.activeInHierarchy) {
                    cinemachineCam.SetActive(false);
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stick x strafes along the camera's right and stick y moves along its view direction. Both
    /// are scaled by VirtualStickFactor and then by MoveSpeed per second, so a full forward push (y
    /// = 1) with the defaults gives 1 × 0.4 × 10 = 4 units per second.
    /// </summary>
    void ProcessStickMovement(Vector2 inputV) {
        Vector3 movement = Vector3.zero;
        movement.x = inputV.x * VirtualStickFactor;
        movement.z = inputV.y * VirtualStickFactor;

        // 0 == backward, 1 == forward looking direction
        Vector3 delta = cam.transform.forward * movement.z;

        // -1 == left, 1 == right looking direction
        delta += cam.transform.right * movement.x;

        // -1 == down, 1 == up looking direction
        delta += (Vector3.up * movement.y);

        cam.transform.position += (delta * Time.deltaTime * MoveSpeed);
    }

    /// <summary>
    /// 360 / (2π) ≈ 57.3 turns the scaled input into degrees; with the defaults a full sideways
    /// push gives 1 × 0.4 × 57.3 × 0.2 ≈ 4.6 degrees per second. Yaw turns around world up so the
    /// horizon stays level, and pitch turns around the camera's own right axis. Negating y makes an
    /// upward push tilt the view up.
    /// </summary>
    void ProcessStickRotation(Vector2 inputV) {
        Vector2 rotation = inputV * VirtualStickFactor;
        rotation.y *= -1;

        // Rotate X around Y == Axis looking left/right (Y Values)
        cam.transform.RotateAround(cam.transform.position, Vector3.up, 360 / (2 * Mathf.PI) * rotation.x * LookSensitivity * Time.deltaTime);

        // Rotate Y axound Local X == Axis looking updown (X Values)
        cam.transform.RotateAround(cam.transform.position, cam.transform.right, 360 / (2 * Mathf.PI) * rotation.y * LookSensitivity * Time.deltaTime);
    }

    /// <summary>
    /// Keyboard version of the stick movement, without VirtualStickFactor: A/D strafe, W/S move
    /// along the view, and E/Q move along world up. When both keys of a pair are held the later
    /// check wins, so A+D moves right, W+S moves backward and E+Q moves down.
    /// </summary>
    void ProcessFreeCamPosition() {
        if (cam == null) {
            cam = Camera.main.gameObject;
        }

        Vector3 movement = Vector3.zero;

        //Camera Position
        if (Input.GetKey(KeyCode.A)) {
            movement.x = -1;
        }
        if (Input.GetKey(KeyCode.D)) {
            movement.x = 1;
        }
        if (Input.GetKey(KeyCode.W)) {
            movement.z = 1;
        }
        if (Input.GetKey(KeyCode.S)) {
            movement.z = -1;
        }
        if (Input.GetKey(KeyCode.E)) {
            movement.y = 1;
        }
        if (Input.GetKey(KeyCode.Q)) {
            movement.y = -1;
        }

        // 0 == backward, 1 == forward looking direction
        Vector3 delta = cam.transform.forward * movement.z;

        // -1 == left, 1 == right looking direction
        delta += cam.transform.right * movement.x;

        // -1 == down, 1 == up looking direction
        delta += (Vector3.up * movement.y);

        cam.transform.position += (delta * Time.deltaTime * MoveSpeed);
    }

    /// <summary>
    /// Mouse version of the stick rotation: it uses the raw axis values without VirtualStickFactor,
    /// with the same degree conversion and the same inverted y.
    /// </summary>
    void ProcessFreeCamRotation() {

        Vector2 rotation = Vector2.zero;


        //Camera Rotation
        rotation.x = Input.GetAxis("Mouse X");
        rotation.y = Input.GetAxis("Mouse Y") * -1;
        // Rotate X around Y == Axis looking left/right (Y Values)
        cam.transform.RotateAround(cam.transform.position, Vector3.up, 360 / (2 * Mathf.PI) * rotation.x * LookSensitivity * Time.deltaTime);

        // Rotate Y axound Local X == Axis looking updown (X Values)
        cam.transform.RotateAround(cam.transform.position, cam.transform.right, 360 / (2 * Mathf.PI) * rotation.y * LookSensitivity * Time.deltaTime);
    }
}
