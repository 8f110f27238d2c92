/*
 * Collapsible log entry in the UI. Toggle, Open and Close set isOpen and restart a single
 * coroutine. Over ToggleDuration, shaped by ToggleEasing, that coroutine eases the content size,
 * the layout minimum height, the arrow rotation and the text alpha. Start measures the open height
 * from the rendered text and hides the text. SetColor supplies the text colour the animation fades
 * to and from.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Evdarel;

public class LogEntity : MonoListener
{
    public float ToggleDuration = 0.4f;
    private bool isOpen;
    public bool IsOpen { get { return isOpen; } }
    private Color myCol;
    public Vector2 OpenSize;
    public Vector2 ClosedSize;
    private IEnumerator updateRoutine;
    public AnimationCurve ToggleEasing;
    public Image Arrow;
    public RectTransform Content;
    private LayoutElement LE;
    private Text contentText;

    void Awake()
    {
        LE = GetComponent<LayoutElement>();
        // Content must carry a Text component; both contentText and getOpenSize read it.
        contentText = Content.GetComponent<Text>();
    }

    void Start()
    {
        OpenSize = getOpenSize();
        // Uses whatever colour SetColor stored before Start; the alpha is zeroed so the entry
        // begins collapsed and unreadable.
        Color col = myCol;
        col.a = 0f;
        contentText.color = col;
    }

    private Vector2 getOpenSize()
    {
        Vector2 ret = Vector2.zero;
        ret.x = Content.sizeDelta.x;
        Text myText = Content.GetComponent<Text>();
        // Forces a layout pass so cachedTextGenerator has current line data before the lines are
        // counted.
        Canvas.ForceUpdateCanvases();
        // Height is lines × font size × spacing plus the closed height. For example, 3 lines at
        // size 14 with spacing 1 give 42, and a closed height of 30 brings it to 72.
        ret.y = myText.cachedTextGenerator.lines.Count * myText.fontSize * myText.lineSpacing;
        ret.y += ClosedSize.y;
        return ret;
    }

    public void SetColor(Color col)
    {
        myCol = col;
    }

    public override void ResetMe(bool hardreset = false)
    {
        // A reset always plays the closing animation, even if the entry is already closed.
        Close();
        base.ResetMe(hardreset);
    }

    public void Toggle()
    {
        isOpen = !isOpen;
        updateVisual(ToggleDuration, isOpen);
    }

    void Close()
    {
        isOpen = false;
        updateVisual(ToggleDuration, isOpen);
    }

    void Open()
    {
        isOpen = true;
        updateVisual(ToggleDuration, isOpen);
    }

    private void updateVisual(float duration, bool _isOpen)
    {
        // Only one animation may run; an interrupted one is stopped, and the new one starts from
        // fixed start values rather than the current state.
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
        }
        updateRoutine = updateVisualRoutine(duration, _isOpen);
        StartCoroutine(updateRoutine);
    }

    private IEnumerator updateVisualRoutine(float duration, bool _isOpen)
    {
        Color endTextCol = myCol;
        Vector2 startSize;
        Vector2 endSize;
        float startRot;
        float endRot;
        Color startTextCol = myCol;
        if (_isOpen)
        {
            startSize = ClosedSize;
            endSize = OpenSize;
            startRot = 0f;
            endRot = -90f;
            // Opening sets the text transparent at once; closing starts from the full colour.
            startTextCol.a = 0f;
            contentText.color = startTextCol;
        }
        else
        {
            startSize = OpenSize;
            endSize = ClosedSize;
            startRot = -90f;
            endRot = 0f;
            endTextCol.a = 0f;
        }

        Quaternion startRotQ = Quaternion.Euler(0f, 0f, startRot);
        Quaternion endRotQ = Quaternion.Euler(0f, 0f, endRot);

        // Frame-driven loop; a duration of zero or less skips it and jumps straight to the end
        // state.
        for (float i = 0f; i < duration; i += Time.deltaTime)
        {
            // Normalised progress fed to the curve; for example, 0.2 s into a 0.4 s toggle gives
            // 0.5.
            float tween = Mathf.InverseLerp(0f, duration, i);
            float curveValue = ToggleEasing.Evaluate(tween);
            contentText.color = Color.Lerp(startTextCol, endTextCol, curveValue);
            Content.sizeDelta = Vector2.Lerp(startSize, endSize, curveValue);
            // minHeight follows the height so the parent layout grows and shrinks with the entry.
            LE.minHeight = Mathf.Lerp(startSize.y, endSize.y, curveValue);
            Arrow.transform.rotation = Quaternion.Lerp(startRotQ, endRotQ, curveValue);
            yield return null;
        }

        // The loop stops before reaching duration, so the exact end values are set here.
        Content.sizeDelta = endSize;
        LE.minHeight = endSize.y;
        Arrow.transform.rotation = endRotQ;
        contentText.color = endTextCol;
    }
}
