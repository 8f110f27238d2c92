/*
 * Orbits a Cinemachine virtual camera around its look-at target as the device tilts. The gyro
 * attitude is stored as a reference in Start and on each enable. Every frame, the difference from
 * that reference, in whole degrees times Strength, becomes polar and elevation angles on a sphere
 * whose radius is the camera-to-target distance measured the first time. The transposer offset
 * then eases toward the resulting vector.
 */
using UnityEngine;
using Cinemachine;
using Utils.Helpers;

public class GyroOrbit : MonoBehaviour
{
    private ICinemachineCamera myVirtualCamera;
    private Vector3 startReference;
    private Transform refTrans;
    private Camera cam;

    public float Strength = 0.1f;
    public float Damping = 1;


    private float initalDistance = -1;


    void OnEnable()
    {
        // Measured only once, on the first enable, from the main camera to the look-at target; the
        // value -1 marks it as not yet measured.
        if (initalDistance <= 0)
        {
            initalDistance = Vector3.Distance(myVirtualCamera.LookAt.position, cam.transform.position);
        }
        ReCalibrate(Input.gyro.attitude.eulerAngles);
    }

    void Awake()
    {
        myVirtualCamera = GetComponentInChildren<ICinemachineCamera>();
        cam = Camera.main;
    }

    void Start()
    {
        Input.gyro.enabled = true;
        ReCalibrate(Input.gyro.attitude.eulerAngles);

    }


    // Update is called once per frame
    void Update()
    {
        ProcessOrbit(Input.gyro.attitude.eulerAngles);
    }

    void ReCalibrate(Vector3 newCal)
    {
        startReference = newCal;
    }


    Vector3 newOffset;
    float radius;
    float polar;
    float elevation;
    Vector3 newPos;
    void ProcessOrbit(Vector3 attitude)
    {
        var camTarget = myVirtualCamera.LookAt.position;
        var lookAtTarget = camTarget + myVirtualCamera.ComposerSettings.TrackedObjectOffset; 
        // Euler deltas are wrapped into (-180,180]; rounding to whole degrees then removes jitter
        // below one degree.
        newOffset.x = Mathf.DeltaAngle(startReference.x, attitude.x);
        newOffset.y = Mathf.DeltaAngle(startReference.y, attitude.y);
        newOffset.z = Mathf.DeltaAngle(startReference.z, attitude.z);
        newOffset.x = Mathf.RoundToInt(newOffset.x) * Strength;
        newOffset.y = Mathf.RoundToInt(newOffset.y) * Strength;
        newOffset.z = Mathf.RoundToInt(newOffset.z) * Strength;
        radius = 1;

        // Dead zone: with Strength 0.1, a 9-degree tilt gives 0.9 and keeps the radius at 0, while
        // a 10-degree tilt gives 1.0 and starts the orbit.
        radius = Mathf.Abs(newOffset.x) < 1 && Mathf.Abs(newOffset.y) < 1 ? 0 : initalDistance;
        polar = newOffset.x * Mathf.Deg2Rad;
        elevation = newOffset.y * Mathf.Deg2Rad;
        VectorHelper.SphericalToCartesian(radius, polar, elevation, out newPos);
        camTarget += newPos;
        newPos = lookAtTarget - camTarget;
        newPos.y *= -1;

        // Each frame moves a Time.deltaTime / Damping share of the remaining gap, so a larger
        // Damping eases more slowly.
        myVirtualCamera.TransposerTrackingOffset = Vector3.Lerp(myVirtualCamera.TransposerTrackingOffset, newPos, Time.deltaTime / Damping);
    }
}
