/*
 * Moves a UI element away from its starting anchored position in proportion to how far the device
 * has tilted since the component was last enabled. OnEnable records the baseline attitude, Start
 * records the rest position, and LateUpdate applies the scaled offset each frame.
 */
using UnityEngine;

public class GyroParallax : MonoBehaviour {

    private RectTransform myRect;
    public float Strength = 2;
    private Vector3 gyroOnStart;
    private Vector2 origPos;
    private Vector3 gyroDiff;
    private Vector2 gyroApply;
    public Vector2 Dir;

    // Use this for initialization
    void Start() {
        Input.gyro.enabled = true;
        myRect = GetComponent<RectTransform>();
        origPos = myRect.anchoredPosition;
    }

    private void OnEnable() {
        gyroOnStart = Input.gyro.attitude.eulerAngles;
    }

    private Vector3 getGyroDiff() {

        Vector3 temp = Vector3.zero;

        // DeltaAngle gives the signed shortest difference, so a baseline of 350 and a reading of
        // 10 yield 20, not -340, which Strength 2 turns into a 40 unit shift.
        temp.x = Mathf.DeltaAngle( gyroOnStart.x, Input.gyro.attitude.eulerAngles.x );
        temp.y = Mathf.DeltaAngle( gyroOnStart.y, Input.gyro.attitude.eulerAngles.y );
        temp.z = Mathf.DeltaAngle( gyroOnStart.z, Input.gyro.attitude.eulerAngles.z );

        return temp;
    }

    private void LateUpdate() {

        if( !isActiveAndEnabled ) {
            return;
        }

        gyroDiff = getGyroDiff();

        gyroApply = new Vector2( gyroDiff.x, gyroDiff.y );

        myRect.anchoredPosition = origPos + gyroApply * Strength;

    }

}
