/*
 * On devices whose model string matches either of two listed identifiers, shifts this
 * RectTransform by amounts set per orientation, either through its offsets (RELATIVE) or its
 * position (ABSOLUTE). The originals are stored in Awake and each adjustment starts from them, so
 * repeated runs never stack. The check runs in Awake and again each time the UICanvas raises
 * OnActivate.
 */
using UnityEngine;


public class iPhoneXUIAdjuster : MonoBehaviour
{

    public enum AdjustmentTypeEnum
    {
        RELATIVE,ABSOLUTE
    }

    public AdjustmentTypeEnum AdjustmentType;
    public iPhoneXAdjustmentConfiguration LeftLandscape;
    public iPhoneXAdjustmentConfiguration RightLandscape;

    private RectTransform myRect;
    /// <summary>
    /// Set once a matching model is seen and never cleared.
    /// </summary>
    private bool isPhoneX;
    public UICanvas myCanvas;
    private ScreenOrientation gameOrientation;

    private bool adjustmentDone;
    private ScreenOrientation doneFor;

    private Vector2 originalOffsetMin;
    private Vector2 originalOffsetMax;
    private Vector2 originalPosition;

    void Awake()
    {
        myRect = GetComponent<RectTransform>();
        // Searches for the canvas starting two levels up (when there is a grandparent), then one
        // level up, then from this object; if all fail, the subscription below throws.
        if(myCanvas == null && transform.parent.parent != null)
        {
            myCanvas = transform.parent.parent.gameObject.GetComponentInParent<UICanvas>();
        }

        if (myCanvas == null)
        {
            myCanvas = transform.parent.gameObject.GetComponentInParent<UICanvas>();
        }

        if (myCanvas == null)
        {
            myCanvas = transform.gameObject.GetComponentInParent<UICanvas>();
        }

        originalOffsetMin = myRect.offsetMin;
        originalOffsetMax = myRect.offsetMax;
        originalPosition = myRect.position;

        myCanvas.OnActivate += onActivate;
        onActivate();
    }

    void OnDestroy()
    {
        // Unsubscribes so the canvas no longer calls into this component after it is destroyed.
        myCanvas.OnActivate -= onActivate;
    }

    private void onActivate()
    {
        gameOrientation = Screen.orientation;
        // Skips the work once an adjustment has been applied for the current orientation. On other
        // devices this never triggers, so the model check repeats on every activation.
        if (adjustmentDone && doneFor == gameOrientation) return;

        Debug.Log("Check for iPhoneXAdjsutment");

        if (SystemInfo.deviceModel.Contains("iPhone10,3") || SystemInfo.deviceModel.Contains("iPhone10,6"))
        {
            isPhoneX = true; 
        }

        if (!isPhoneX) return;
      
        var config = getConfig();

        switch (AdjustmentType)
        {
            case AdjustmentTypeEnum.RELATIVE:
                adjustRelative(config);
                break;
            case AdjustmentTypeEnum.ABSOLUTE:
                adjustAbsolute(config);
                break;
        }

        doneFor = gameOrientation;
        adjustmentDone = true;
    }

    /// <summary>
    /// Only LandscapeRight selects RightLandscape; every other orientation, portrait included, uses
    /// LeftLandscape.
    /// </summary>
    private iPhoneXAdjustmentConfiguration getConfig()
    {
        if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            return LeftLandscape;
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            return RightLandscape;
        }

        return LeftLandscape;
    }

    /// <summary>
    /// RELATIVE: left and bottom shift offsetMin and right and top shift offsetMax, starting from
    /// the stored originals. Left 44 with Right -44 moves the left edge 44 to the right and the
    /// right edge 44 to the left.
    /// </summary>
    private void adjustRelative(iPhoneXAdjustmentConfiguration config)
    {
        Vector2 minpos = originalOffsetMin;
        Vector2 maxpos = originalOffsetMax;

        minpos.x += config.LeftAdjustment;
        minpos.y += config.BottomAdjustment;

        maxpos.x += config.RightAdjustment;
        maxpos.y += config.TopAdjustment;

        myRect.offsetMin = minpos;
        myRect.offsetMax = maxpos;
    }

    /// <summary>
    /// ABSOLUTE: left plus right moves x and top plus bottom moves y, starting from the stored
    /// position, so Left 30 with Top -10 shifts it by (30, -10).
    /// </summary>
    private void adjustAbsolute(iPhoneXAdjustmentConfiguration config)
    {
        Vector2 newpos = originalPosition;

        newpos.x += config.LeftAdjustment + config.RightAdjustment;
        newpos.y += config.TopAdjustment + config.BottomAdjustment;

        myRect.position = newpos;

    }

}
/// <summary>
/// Four signed amounts added by the adjust methods; a value of zero leaves that side unchanged.
/// </summary>
[System.Serializable]
public class iPhoneXAdjustmentConfiguration
{
    public float LeftAdjustment;
    public float RightAdjustment;
    public float TopAdjustment;
    public float BottomAdjustment;
}
