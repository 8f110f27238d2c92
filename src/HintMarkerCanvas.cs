using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas that holds hint markers; the first one to wake becomes Instance.
/// </summary>
public class HintMarkerCanvas : MonoBehaviour
{
    public static HintMarkerCanvas Instance;

    public RectTransform Container;

    private Canvas myCanvas;
    public Canvas MyCanvas
    {
        get { return myCanvas; }
    }

    void Awake()
    {
        myCanvas = GetComponent<Canvas>();

        // Later copies keep the first Instance and do not replace it.
        if (Instance == null)
        {
            Instance = this;
        }
    }
}
