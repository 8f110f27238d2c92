/*
 * Drives this object's rotation from the device gyroscope each frame and lets the yaw be
 * recalibrated. Start records the starting yaw. Update rebuilds the rotation from the gyro
 * attitude, remembers the resulting yaw, and then turns the object back around world up by the
 * stored calibration offset.
 */
using UnityEngine;

public class iPadVR : MonoBehaviour {

    private float initialYAngle = 0f;
    private float appliedGyroYAngle = 0f;
    private float calibrationYAngle = 0f;
    private bool touchControl;
    private float deltaX;
    private float deltaY;

    public bool TouchControl {
        get {
            return touchControl;
        }
        set {
            touchControl = value;
        }
    }

    public float TouchStepSize = 0.2f;
    public AnimationCurve ZoomEasing;
    public float MinZoom, MaxZoom;
    public float MaxZoomOffset = 10.0f;
    public float ZoomDuration = 2.0f;
    public float perspectiveZoomSpeed = 0.2f;

    // Use this for initialization
    void Start() {
        initialYAngle = transform.eulerAngles.y;
    }

    // Update is called once per frame
    void Update() {
        // Resets the local rotation every frame, then sets the rotation from the gyro's attitude
        // and turns it back by the calibration.
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        ApplyGyroRotation();
        ApplyCalibration();
    }

    /// <summary>
    /// Sums the horizontal movement of all touches this frame: two fingers each moving 5 pixels
    /// right give 10.
    /// </summary>
    float getDeltaX() {
        float deltaX = 0;
        foreach (Touch touch in Input.touches) {
            deltaX += touch.deltaPosition.x;
        }
        return deltaX;
    }

    float getDeltaY() {
        float deltaY = 0;
        foreach (Touch touch in Input.touches) {
            deltaY += touch.deltaPosition.y;
        }
        return deltaY;
    }

    /// <summary>
    /// Stores how far the current gyro yaw is from the starting yaw. A starting yaw of 30° and a
    /// gyro yaw of 100° give 70, so later frames at 100° are shown at 30°.
    /// </summary>
    public void CalibrateYAngle() {
        calibrationYAngle = appliedGyroYAngle - initialYAngle;
    }

    /// <summary>
    /// appliedGyroYAngle is the yaw before calibration, which CalibrateYAngle needs; as an Euler
    /// angle it lies between 0 and 360.
    /// </summary>
    private void ApplyGyroRotation() {
        transform.rotation = Input.gyro.attitude;
        transform.Rotate(0f, 0f, 180f, Space.Self);
        transform.Rotate(90f, 180f, 0f, Space.World);

        appliedGyroYAngle = transform.eulerAngles.y;
    }

    private void ApplyCalibration() {
        transform.Rotate(0f, -calibrationYAngle, 0f, Space.World);
    }
}
