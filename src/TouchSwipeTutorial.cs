/*
 * Animates an on-screen hand that demonstrates a touch-and-drag gesture by sliding a hand graphic
 * between two points. It can grow a touch marker at the start of a slide and shrink it at the end.
 * Moves run as coroutines that can chain into a next move. When a chain ends without a follow-up,
 * the hand is hidden, a repetition counter advances, and ShowInstruction runs again until
 * Repetitions is reached. Subclasses override ShowInstruction to pick the points, and it is also
 * invoked when the parent UICanvas reports a finished transition while the current game state is
 * one of that canvas's activation states.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TouchSwipeTutorial : MonoBehaviour
{
    

    /// <summary>
    /// Every instance adds itself here in Awake; the first instance creates the list, and all
    /// instances share it.
    /// </summary>
    public static System.Collections.Generic.List<TouchSwipeTutorial> All;

    public string Label;
    public float MoveDuration = 1f;
    public float TouchDuration = 0.4f;
    public RectTransform Hand;
    public Image Touch;
    public AnimationCurve MoveEasing;

    /// <summary>
    /// While touching, the marker grows from zero to this scale and the hand shrinks to
    /// touchingHandScale, which reads as a press; hiding reverses both.
    /// </summary>
    Vector3 finalTouchScale = new Vector3(2f, 2f, 2f);
    Vector3 touchingHandScale = new Vector3(0.8f, 0.8f, 0.8f);

    /// <summary>
    /// Handles of the running move and touch coroutines, kept so a new request can stop the old
    /// one; each routine clears its own handle when it finishes.
    /// </summary>
    IEnumerator movingRoutine, touchingRoutine;
    protected Transform outOfScreen;

    /// <summary>
    /// Makes a repeated ShowTouch, or a repeated HideTouch, return at once instead of restarting
    /// the animation.
    /// </summary>
    bool isTouching;
    protected UICanvas myUICanvas;
    protected Canvas myCanvas;

    bool everTriggered;
    /// <summary>
    /// currentRep counts finished chains, and MoveRoutine replays ShowInstruction while it is below
    /// this value; with 2, the first chain raises it to 1 and replays, and the second raises it to
    /// 2 and stops.
    /// </summary>
    public int Repetitions = 2;
    protected int currentRep;
    /// <summary>
    /// Holds a subclass's main move; the Vector2 MoveRoutine clears it at its end, and subclasses
    /// refuse to start another demonstration while it is non-null.
    /// </summary>
    protected IEnumerator realMove = null;

    public Transform OutOfScreen => outOfScreen;
    public Canvas MyCanvas => myCanvas;

    void Awake()
    {
        // The object needs at least two children; the second is the one exposed as OutOfScreen.
        outOfScreen = transform.GetChild(1).transform;
        if (All == null)
        {
            All = new System.Collections.Generic.List<TouchSwipeTutorial>();
        }
        All.Add(this);

        // Needs a UICanvas on a parent object with a Canvas on that same object, or the next line
        // throws.
        myUICanvas = GetComponentInParent<UICanvas>();
        myCanvas = myUICanvas.GetComponent<Canvas>();
        // The event is static, so the handler is removed in OnDestroy to keep it from being called
        // on a destroyed component.
        UICanvas.OnTransitionOver += onTransitionOver;
    }

    private void OnDestroy() {
        UICanvas.OnTransitionOver -= onTransitionOver;
    }

    void Start()
    {
    }

    /// <summary>
    /// Hook for subclasses to start a demonstration; the base version does nothing.
    /// </summary>
    public virtual void ShowInstruction() { }

    void onTransitionOver()
    {
        if (myUICanvas.ActivationStates.Contains(Evdarel.GameView.Instance.CurrentState))
        {
            ShowInstruction();
        }
    }

    #region Moving

    public void Move(Vector2 from, Vector2 to, bool startTouch, bool endTouch, IEnumerator nextMove, float duration, AnimationCurve easing)
    {
        // Overwrites the public defaults, so later calls to the shorter overloads reuse this
        // duration and easing.
        MoveDuration = duration;
        MoveEasing = easing;
        Move(from, to, startTouch, endTouch, nextMove);
    }

    public void Move(Vector2 from, Vector2 to, bool startTouch, bool endTouch, IEnumerator nextMove)
    {
        // Stops any running move so only one chain drives the hand at a time.
        if (movingRoutine != null)
        {
            StopCoroutine(movingRoutine);
        }
        movingRoutine = MoveRoutine(from, to, startTouch, endTouch, nextMove, MoveDuration, MoveEasing);
        StartCoroutine(movingRoutine);
    }

    public void Move(Transform _from, Transform _to, bool startTouch, bool endTouch, IEnumerator nextMove, float duration, AnimationCurve easing)
    {
        if (movingRoutine != null)
        {
            StopCoroutine(movingRoutine);
        }
        MoveDuration = duration;
        MoveEasing = easing;
        movingRoutine = MoveRoutine(_from, _to, startTouch, endTouch, nextMove, MoveDuration, MoveEasing);
        StartCoroutine(movingRoutine);
    }

    public void Move(Transform _from, Transform _to, bool startTouch, bool endTouch, IEnumerator nextMove)
    {
        if (movingRoutine != null)
        {
            StopCoroutine(movingRoutine);
        }
        movingRoutine = MoveRoutine(_from, _to, startTouch, endTouch, nextMove, MoveDuration, MoveEasing);
        StartCoroutine(movingRoutine);
    }

    #endregion


    public void ShowTouch(bool keepTouch)
    {
        if (isTouching)
        {
            return;
        }
        isTouching = true;
        if (touchingRoutine != null)
        {
            StopCoroutine(touchingRoutine);
        }
        // Any unfinished hide animation was stopped just above, so two routines never write the
        // scales at once.
        touchingRoutine = ShowTouchRoutine(keepTouch);
        StartCoroutine(touchingRoutine);
    }

    IEnumerator ShowTouchRoutine(bool keepTouch)
    {
        float lerp = 0f;
        Vector3 startScale = Vector3.zero;
        Vector3 endScale = finalTouchScale;

        // For TouchDuration 0.4 and t 0.2, lerp is 0.5, which puts the marker at scale 1 and the
        // hand at 0.9; after the loop both are set to their exact end values because the last
        // frame stops short of TouchDuration.
        for (float t = 0f; t < TouchDuration; t += Time.deltaTime)
        {
            lerp = Mathf.InverseLerp(0f, TouchDuration, t);
            Touch.transform.localScale = Vector3.Lerp(startScale, endScale, lerp);
            Hand.transform.localScale = Vector3.Lerp(Vector3.one, touchingHandScale, lerp);
            yield return null;
        }
        Touch.transform.localScale = endScale;
        Hand.transform.localScale = touchingHandScale;

        // Cleared so a later ShowTouch or HideTouch does not try to stop a finished routine.
        touchingRoutine = null;
    }

    public void HideTouch()
    {
        if (!isTouching)
        {
            return;
        }
        isTouching = false;
        if (touchingRoutine != null)
        {
            // Stops an unfinished grow so it cannot keep writing scales after the shrink begins.
            StopCoroutine(touchingRoutine);
        }
        touchingRoutine = HideTouchRoutine();
        StartCoroutine(touchingRoutine);
    }

    IEnumerator HideTouchRoutine()
    {
        float lerp = 0f;
        Vector3 startScale = finalTouchScale;
        Vector3 endScale = Vector3.zero;

        for (float t = 0f; t < TouchDuration; t += Time.deltaTime)
        {

            lerp = Mathf.InverseLerp(0f, TouchDuration, t);
            Touch.transform.localScale = Vector3.Lerp(startScale, endScale, lerp);
            Hand.transform.localScale = Vector3.Lerp(touchingHandScale, Vector3.one, lerp);
            yield return null;
        }
        Hand.transform.localScale = Vector3.one;
        Touch.transform.localScale = endScale;

        touchingRoutine = null;
    }

    /// <summary>
    /// Positions are screen pixels, divided by the canvas scale factor to get anchored positions:
    /// with scale factor 2, the point (400, 300) becomes (200, 150).
    /// </summary>
    public IEnumerator MoveRoutine(Vector2 from, Vector2 to, bool startTouch, bool endTouch, IEnumerator nextMove, float duration, AnimationCurve easing)
    {
        Hand.gameObject.SetActive(true);
        Hand.anchoredPosition = from / myCanvas.scaleFactor;
        if (startTouch)
        {
            ShowTouch(endTouch);
            // The marker grows before the hand moves, so the drag appears to begin with a press.
            yield return new WaitForSeconds(TouchDuration);
        }

        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            float lerp = Mathf.InverseLerp(0f, duration, t);
            // The curve reshapes linear progress: with duration 1 and t 0.25, the curve is sampled
            // at 0.25, and its output picks the point between from and to.
            float lerped = easing.Evaluate(lerp);

            Vector2 newPos = Vector2.Lerp(from, to, lerped);
            Hand.anchoredPosition = newPos / myCanvas.scaleFactor;
            yield return null;
        }

        // Snaps to the exact end, because the loop exits before t reaches duration.
        Hand.anchoredPosition = to / myCanvas.scaleFactor;
        if (endTouch)
        {
            HideTouch();
            yield return new WaitForSeconds(TouchDuration);
        }
        // Cleared before chaining so that the follow-up becomes the current handle.
        movingRoutine = null;
        if (nextMove != null)
        {
            yield return new WaitForSeconds(TouchDuration);
            movingRoutine = nextMove;
            StartCoroutine(movingRoutine);
        }
        else
        {
            // With no follow-up, the touch is released and the hand stays visible for two touch
            // durations before it is hidden and the repetition is counted.
            HideTouch();
            yield return new WaitForSeconds(TouchDuration * 2f);
            Hand.gameObject.SetActive(false);
            currentRep++;
            yield return new WaitForEndOfFrame();
            if (currentRep < Repetitions)
            {
                ShowInstruction();
            }
        }
        // Reached only after the chain or the repeat has started, so a subclass that checks
        // realMove can accept a new demonstration from here on.
        realMove = null;
    }

    /// <summary>
    /// Follows the same sequence as the Vector2 overload, but its endpoints are world objects
    /// projected to the screen through the main camera.
    /// </summary>
    public IEnumerator MoveRoutine(Transform _from, Transform _to, bool startTouch, bool endTouch, IEnumerator nextMove, float duration, AnimationCurve easing)
    {
        Hand.gameObject.SetActive(true);
        Vector3 tFrom = RectTransformUtility.WorldToScreenPoint(Camera.main, _from.position);
        Vector3 tTo = RectTransformUtility.WorldToScreenPoint(Camera.main, _to.position);

        Hand.anchoredPosition = tFrom / myCanvas.scaleFactor;

        if (startTouch)
        {
            ShowTouch(endTouch);
            yield return new WaitForSeconds(TouchDuration);
        }

        for (float t = 0f; t < duration; t += Time.deltaTime)
        {

            float lerp = Mathf.InverseLerp(0f, duration, t);
            float lerped = easing.Evaluate(lerp);
            // Recomputed every frame so the hand follows the objects if they or the camera move
            // during the slide.
            tFrom = RectTransformUtility.WorldToScreenPoint(Camera.main, _from.position);
            tTo = RectTransformUtility.WorldToScreenPoint(Camera.main, _to.position);
            Vector2 newPos = Vector2.Lerp(tFrom, tTo, lerped);
            Hand.anchoredPosition = newPos / myCanvas.scaleFactor;
            yield return null;
        }
        tTo = RectTransformUtility.WorldToScreenPoint(Camera.main, _to.position);
        Hand.anchoredPosition = tTo / myCanvas.scaleFactor;
        if (endTouch)
        {
            HideTouch();
            yield return new WaitForSeconds(TouchDuration);
        }
        movingRoutine = null;
        if (nextMove != null)
        {
            yield return new WaitForSeconds(TouchDuration);
            movingRoutine = nextMove;
            StartCoroutine(movingRoutine);
        }
        else
        {
            HideTouch();
            yield return new WaitForSeconds(TouchDuration * 2f);
            Hand.gameObject.SetActive(false);
            currentRep++;
            if (currentRep < Repetitions)
            {
                ShowInstruction();
            }
        }
    }
}
