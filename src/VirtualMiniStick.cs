using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on-screen stick of the free-cam controls. It registers itself with DebugManager as the left
/// (move) or right (look) stick and, while held, reports every frame its offset from the centre,
/// scaled to a length of at most 1, through OnChange.
/// </summary>
public class VirtualMiniStick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public event System.Action<Vector2> OnChange;

    public bool IsLeftStick = true;
    public float Radius = 50f;
    public RectTransform Knob;

    private Vector2 pressPosition;
    private Vector2 value;
    private bool held;

    void Start()
    {
        if (IsLeftStick)
        {
            DebugManager.Instance.SetLeftStick(this);
        }
        else
        {
            DebugManager.Instance.SetRightStick(this);
        }
    }

    void OnDestroy()
    {
        if (DebugManager.Instance == null)
        {
            return;
        }

        if (IsLeftStick)
        {
            DebugManager.Instance.UnregisterLeft(this);
        }
        else
        {
            DebugManager.Instance.UnregisterRight(this);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        held = true;
        pressPosition = eventData.position;
        value = Vector2.zero;
    }

    public void OnDrag(PointerEventData eventData)
    {
        value = Vector2.ClampMagnitude((eventData.position - pressPosition) / Radius, 1f);
        if (Knob != null)
        {
            Knob.anchoredPosition = value * Radius;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        held = false;
        value = Vector2.zero;
        if (Knob != null)
        {
            Knob.anchoredPosition = Vector2.zero;
        }
        if (OnChange != null)
        {
            OnChange(value);
        }
    }

    void Update()
    {
        if (held && OnChange != null)
        {
            OnChange(value);
        }
    }
}
