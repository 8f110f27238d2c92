/*
 * Scrolls a RawImage's UV rectangle by AnimationSpeed every frame, so the speed is per frame
 * rather than per second, restarting from the image's current rect each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;


public class RawImageOffsetAnimation : MonoBehaviour
{

    RawImage myImage;

    Material myMat;

    public Vector2 AnimationSpeed;
    Rect theRect;

    void OnEnable()
    {
        myImage = GetComponent<RawImage>();
        theRect = myImage.uvRect;
    }

    void Update()
    {
        theRect.x += AnimationSpeed.x;
        theRect.y += AnimationSpeed.y;
        myImage.uvRect = theRect;
    }

}
