/*
 * Drives the current Cinemachine camera's transposer offset from gyro rotation, measured against
 * the attitude captured at each camera change; Update writes the offset only after the first
 * change event has supplied a camera.
 */
using Evdarel.CameraManagement;
using Cinemachine;
using UnityEngine;

public class GyroControl : MonoBehaviour {

    private ICinemachineCamera currentCam;

    private Vector3 gyro;
    private Vector3 gyroDecalibration;

    private bool first;

    // Use this for initialization
    void Start() {
        Input.gyro.enabled = true;

        CameraManager.OnCameraChanged += onCamChanged;
    }

    private void OnDestroy() {
        CameraManager.OnCameraChanged -= onCamChanged;
    }

    void onCamChanged( ICinemachineCamera e ) {
        Debug.LogWarning( "Cam changed" );

        gyroDecalibration = Input.gyro.attitude.eulerAngles;
        currentCam = e;

        if( !first ) {
            first = true;
        }

    }

    // Update is called once per frame
    void Update() {
        // The per-axis Euler difference is taken as is, e.g. a yaw of 30 against a baseline of 10
        // gives an offset of 20 on y.
        gyro = Input.gyro.attitude.eulerAngles - gyroDecalibration;

        // Guards currentCam, which stays null until onCamChanged first runs.
        if( first ) {
            currentCam.TransposerTrackingOffset = gyro;
        }

    }
}
