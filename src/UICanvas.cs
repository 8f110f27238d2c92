/*
 * Shows and hides a canvas made of up to three child panels, where child 0 is the default panel
 * and children 1 and 2 are the right-hand and left-hand panels. It reacts to game state changes,
 * to the stored input-mode setting and to an optional auto-hide timer. Show and Hide pick the
 * panel and the CanvasTransition that match the input mode, then run a fade, slide or
 * slide-and-scale coroutine, or switch the panel at once. Only one such coroutine is kept in
 * routine, and each new Show or Hide stops it first. Awake must run before Start and any Show,
 * because it caches the panels and the scaler, subscribes to the events and builds the positions
 * table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Settings for one show or hide animation. Duration is in seconds, Easing turns normalized time
/// from 0 to 1 into the lerp factor, and MoveFrom and MoveTo index the positions table of UICanvas.
/// </summary>
[System.Serializable]
public class CanvasTransition
{
    public float Duration;
    public AnimationCurve Easing;
    /// <summary>
    /// Show and Hide send NONE, and any value outside the listed ones, to their default branch,
    /// which switches the panel at once.
    /// </summary>
    public enum TransitionTypeEnum
    {
        NONE,
        FADE,
        SLIDE,
        SLIDE_SCALE
    }
    /// <summary>
    /// Each value's integer is its index into positions, and setPositions fills all nine, so the
    /// order of these values must match that table.
    /// </summary>
    public enum MoveDirectionEnum
    {
        TOP_LEFT,
        TOP_CENTER,
        TOP_RIGHT,
        MIDDLE_LEFT,
        CENTER,
        MIDDLE_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_CENTER,
        BOTTOM_RIGHT
    }
    public TransitionTypeEnum TransitionType;
    public MoveDirectionEnum MoveFrom;
    public MoveDirectionEnum MoveTo;
}

public class UICanvas : Evdarel.MonoListener
{
    /// <summary>
    /// States in which a state change shows the canvas. Start also shows it when the current state
    /// is in this list.
    /// </summary>
    public List<Evdarel.GameController.State> ActivationStates;
    /// <summary>
    /// A state in this list leaves the canvas as it is. This list is checked before BlockStates, so
    /// a state in both lists is ignored.
    /// </summary>
    public List<Evdarel.GameController.State> IgnoreStates;
    /// <summary>
    /// On a change to one of these states the canvas is hidden, and Show turns into Hide while the
    /// current state is in this list.
    /// </summary>
    public List<Evdarel.GameController.State> BlockStates;
    /// <summary>
    /// When true, every state change is ignored, and Start skips its Hide when the current state is
    /// not an activation state.
    /// </summary>
    public bool IgnoreAllStates;

    /// <summary>
    /// Used in DEFAULT mode, and in a hand mode whose panel is missing. The right and left
    /// transitions are used only when that hand's panel exists.
    /// </summary>
    public CanvasTransition ShowTransition;
    public CanvasTransition HideTransition;
    public CanvasTransition rightShowTransition;
    public CanvasTransition rightHideTransition;
    public CanvasTransition leftShowTransition;
    public CanvasTransition leftHideTransition;

    public AudioClip AppearTransitionSound;
    public AudioClip DisappearTransitionSound;

    public enum InputModeEnum
    {
        DEFAULT,
        RIGHT_HAND,
        LEFT_HAND
    }

    /// <summary>
    /// Read from the stored "inputmode" setting in onSettingsChanged. It stays DEFAULT if Start
    /// returns early.
    /// </summary>
    private InputModeEnum InputMode = InputModeEnum.DEFAULT;

    /// <summary>
    /// Static, so it is shared by every UICanvas: it fires when any canvas finishes a transition or
    /// switches a panel without one.
    /// </summary>
    public static Action OnTransitionOver;
    public Action OnActivate;
    public Action OnDeactivate;

    /// <summary>
    /// Parallel to maskableGraphicsOriginalCol. Index k holds the colour graphic k had at the last
    /// refresh, and fades lerp from and to these colours.
    /// </summary>
    private MaskableGraphic[] maskableGraphics;
    private Color[] maskableGraphicsOriginalCol;

    /// <summary>
    /// True while a transition coroutine stored in routine has not reached its end. The delayed
    /// show and hide coroutines are not stored there.
    /// </summary>
    public bool IsInTransition { get { return routine != null; } }
    /// <summary>
    /// Set as soon as Show or Hide is called, not when the animation ends.
    /// </summary>
    public bool IsVisible { get { return shown; } }
    protected CanvasScaler scaler;
    protected GameObject firstPanel;
    protected GameObject rightHandPanel;
    protected GameObject leftHandPanel;
    /// <summary>
    /// Anchored positions indexed by MoveDirectionEnum.
    /// </summary>
    protected Vector2[] positions;
    protected bool shown;

    private System.Collections.IEnumerator routine;

    public bool AutoHide;
    public float AutoHideAfter = 2f;
    private float showTime;

    /// <summary>
    /// True in the base setPositions and false in the container override. It decides whether
    /// transitions switch the panel on and off or only move, scale and fade it.
    /// </summary>
    protected bool deactivateWholeGameObject;
    public bool MobileOnly;
    public bool AllowInIntro = true;

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips graphics on inactive objects, so this
    /// is rerun after a panel is switched on. The colours read here become the originals that fades
    /// return to.
    /// </summary>
    private void refreshMaskableGraphics()
    {
        maskableGraphics = GetComponentsInChildren<MaskableGraphic>();
        maskableGraphicsOriginalCol = new Color[maskableGraphics.Length];

        for (int i = 0; i < maskableGraphics.Length; i++)
        {
            maskableGraphicsOriginalCol[i] = maskableGraphics[i].color;
        }
    }

    /// <summary>
    /// Needs at least one child, because GetChild(0) throws otherwise. Children past index 2 are
    /// not used.
    /// </summary>
    private void Awake()
    {
        // The canvas survives scene loads, so the event subscriptions below stay in place until
        // OnDestroy removes them.
        DontDestroyOnLoad(gameObject);

        firstPanel = transform.GetChild(0).gameObject;

        if (transform.childCount > 1)
        {
            rightHandPanel = transform.GetChild(1).gameObject;
        }

        if (transform.childCount > 2)
        {
            leftHandPanel = transform.GetChild(2).gameObject;
        }

        // The base setPositions reads referenceResolution, so a CanvasScaler must be on this
        // object or on a parent.
        scaler = GetComponent<CanvasScaler>();

        if (scaler == null)
        {
            scaler = GetComponentInParent<CanvasScaler>();
        }

        refreshMaskableGraphics();
        Evdarel.GameController.OnGameStateChanged += onGameStateChanged;
        UIMethods.OnSettingsChanged += onSettingsChanged;

        // Runs last because the container override reads firstPanel's anchored position, and both
        // versions read fields that are set above.
        setPositions();
    }

    /// <summary>
    /// Places the off-screen points one reference resolution away from the centre. For example, at
    /// 1920x1080 TOP_LEFT is (-1920, 1080) and MIDDLE_RIGHT is (1920, 0), so a slide from
    /// MIDDLE_RIGHT to CENTER brings the panel in from one full width to the right.
    /// </summary>
    public virtual void setPositions()
    {
        deactivateWholeGameObject = true;

        positions = new Vector2[9];

        positions[(int)CanvasTransition.MoveDirectionEnum.TOP_LEFT] = new Vector2(-scaler.referenceResolution.x, scaler.referenceResolution.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.TOP_CENTER] = new Vector2(0, scaler.referenceResolution.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.TOP_RIGHT] = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.MIDDLE_LEFT] = new Vector2(-scaler.referenceResolution.x, 0);
        positions[(int)CanvasTransition.MoveDirectionEnum.CENTER] = new Vector2(0, 0);
        positions[(int)CanvasTransition.MoveDirectionEnum.MIDDLE_RIGHT] = new Vector2(scaler.referenceResolution.x, 0);
        positions[(int)CanvasTransition.MoveDirectionEnum.BOTTOM_LEFT] = new Vector2(-scaler.referenceResolution.x, -scaler.referenceResolution.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.BOTTOM_CENTER] = new Vector2(0, -scaler.referenceResolution.y);
        positions[(int)CanvasTransition.MoveDirectionEnum.BOTTOM_RIGHT] = new Vector2(scaler.referenceResolution.x, -scaler.referenceResolution.y);
    }

    /// <summary>
    /// The events are static, so without these removals they would keep calling a destroyed canvas.
    /// </summary>
    private void OnDestroy()
    {
        Evdarel.GameController.OnGameStateChanged -= onGameStateChanged;
        UIMethods.OnSettingsChanged -= onSettingsChanged;
    }

    /// <summary>
    /// Panels are swapped only while the canvas is shown, so a hidden canvas does not switch a
    /// panel on. The new mode still takes effect on the next Show.
    /// </summary>
    private void onSettingsChanged()
    {
        InputMode = (InputModeEnum)Evdarel.BFPlayerPrefs.GetInt("inputmode", (int)InputModeEnum.DEFAULT);

        if (shown)
        {
            refreshMode();
        }
    }
    /// <summary>
    /// Picks the panel for the current mode and falls back to firstPanel when that hand's panel
    /// does not exist. Mode values outside the enum also land on firstPanel.
    /// </summary>
    GameObject getPanel()
    {
        GameObject usedPanel;
        switch (InputMode)
        {
            default:
            case InputModeEnum.DEFAULT:
                usedPanel = firstPanel;
                break;
            case InputModeEnum.RIGHT_HAND:

                if (rightHandPanel != null)
                {
                    usedPanel = rightHandPanel;
                }
                else
                {
                    usedPanel = firstPanel;
                }
                break;
            case InputModeEnum.LEFT_HAND:

                if (leftHandPanel != null)
                {
                    usedPanel = leftHandPanel;
                }
                else
                {
                    usedPanel = firstPanel;
                }
                break;
        }

        return usedPanel;
    }

    /// <summary>
    /// Instantly switches on the panel getPanel would return for the three enum values and switches
    /// the other panels off, without any transition or sound.
    /// </summary>
    private void refreshMode()
    {
        switch (InputMode)
        {
            case InputModeEnum.DEFAULT:
                firstPanel.SetActive(true);

                if (rightHandPanel != null)
                {
                    rightHandPanel.SetActive(false);
                }
                if (leftHandPanel != null)
                {
                    leftHandPanel.SetActive(false);
                }
                break;
            case InputModeEnum.RIGHT_HAND:
                if (rightHandPanel != null)
                {
                    rightHandPanel.SetActive(true);
                    firstPanel.SetActive(false);

                    if (leftHandPanel != null)
                    {
                        leftHandPanel.SetActive(false);
                    }
                }
                else
                {
                    firstPanel.SetActive(true);
                    if (rightHandPanel != null)
                    {
                        rightHandPanel.SetActive(false);
                    }
                    if (leftHandPanel != null)
                    {
                        leftHandPanel.SetActive(false);
                    }
                }

                break;
            case InputModeEnum.LEFT_HAND:
                if (leftHandPanel != null)
                {
                    leftHandPanel.SetActive(true);
                    firstPanel.SetActive(false);

                    if (rightHandPanel != null)
                    {
                        rightHandPanel.SetActive(false);
                    }
                }
                else
                {
                    firstPanel.SetActive(true);
                    if (rightHandPanel != null)
                    {
                        rightHandPanel.SetActive(false);
                    }
                    if (leftHandPanel != null)
                    {
                        leftHandPanel.SetActive(false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The checks run in order: the intro guard, then ignored states, blocked states, activation
    /// states, and finally any other state, which hides a shown canvas. For example, a state listed
    /// in both BlockStates and ActivationStates hides the canvas. A blocked state calls Hide even
    /// when the canvas is already hidden, so the hide animation and sound play again.
    /// </summary>
    void onGameStateChanged(Evdarel.GameController.State e)
    {
        if (IntroSkipController.InIntro && !AllowInIntro)
        {
            return;
        }
        
        if (IgnoreStates.Contains(e) || IgnoreAllStates)
        {
            // Do nothing.
        }
        else if (BlockStates.Contains(e))
        {
            Hide();
        }
        else if (ActivationStates.Contains(e))
        {
            if (!shown)
            {
                Show();
            }
        }
        else
        {
            if (shown)
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// Returns early without a game view instance, which leaves InputMode at DEFAULT and the panels
    /// untouched. onSettingsChanged runs first so the first Show or Hide uses the stored mode.
    /// </summary>
    void Start()
    {
        if (Evdarel.GameView.Instance == null)
        {
            return;
        }
        onSettingsChanged();
        if (ActivationStates.Contains(Evdarel.GameView.Instance.CurrentState))
        {
            Show();
        }
        else
        {
            if (IgnoreAllStates)
            {
                return;
            }
            Hide();
        }
    }

    /// <summary>
    /// Example: with AutoHideAfter 2 and Show at time 10, Hide runs on the first frame at or after
    /// time 12. Hide clears shown, so this fires once per show.
    /// </summary>
    void Update()
    {
        if (shown && AutoHide)
        {
            if (Time.time >= showTime + AutoHideAfter)
            {
                Hide();
            }
        }
    }

    public override void ResetMe(bool hardreset)
    {
        base.ResetMe(hardreset);
    }

    public override void GameStart()
    {
        base.GameStart();
    }

    /// <summary>
    /// Waits in scaled time. The coroutine is not stored in routine, so Show and Hide do not stop
    /// it.
    /// </summary>
    private void ShowDelayed(float f)
    {
        StartCoroutine(ShowDelayedRoutine(f));
    }
    private System.Collections.IEnumerator ShowDelayedRoutine(float f)
    {
        yield return new WaitForSeconds(f);
        Show();
    }

    /// <summary>
    /// Mirrors getPanel so the transition matches the panel being shown: a hand-specific transition
    /// is used only when that hand's panel exists.
    /// </summary>
    private CanvasTransition GetShowTransition()
    {
        CanvasTransition usedTransition;

        switch (InputMode)
        {
            default:
            case InputModeEnum.DEFAULT:
                usedTransition = ShowTransition;
                break;
            case InputModeEnum.RIGHT_HAND:
                if (rightHandPanel != null)
                {
                    usedTransition = rightShowTransition;
                }
                else
                {
                    usedTransition = ShowTransition;
                }

                break;
            case InputModeEnum.LEFT_HAND:
                if (leftHandPanel != null)
                {
                    usedTransition = leftShowTransition;
                }
                else
                {
                    usedTransition = ShowTransition;
                }
                break;
        }
        return usedTransition;
    }

    private CanvasTransition GetHideTransition()
    {
        CanvasTransition usedTransition;

        switch (InputMode)
        {
            default:
            case InputModeEnum.DEFAULT:
                usedTransition = HideTransition;
                break;
            case InputModeEnum.RIGHT_HAND:
                if (rightHandPanel != null)
                {
                    usedTransition = rightHideTransition;
                }
                else
                {
                    usedTransition = HideTransition;
                }

                break;
            case InputModeEnum.LEFT_HAND:
                if (leftHandPanel != null)
                {
                    usedTransition = leftHideTransition;
                }
                else
                {
                    usedTransition = HideTransition;
                }
                break;
        }
        return usedTransition;
    }

    /// <summary>
    /// OnActivate fires before the block check, so it fires even when this call ends up hiding the
    /// canvas. Game view instance must exist here.
    /// </summary>
    public virtual void Show()
    {
        if (OnActivate != null)
        {
            OnActivate();
        }

        if (BlockStates.Contains(Evdarel.GameView.Instance.CurrentState))
        {
            Hide();
            return;
        }

        // Restarts the auto-hide timer on every call, including a call made while the canvas is
        // already shown.
        showTime = Time.time;

        // Passes the current state's name to the analytics call on every show that passes the
        // block check.
        CydaNix.Analytics.AnalyticsCommon.GUAScreenHit(Evdarel.GameView.Instance.CurrentState.ToString());
        GameObject usedPanel = getPanel();
        CanvasTransition usedTransition = GetShowTransition();

        switch (usedTransition.TransitionType)
        {
            case CanvasTransition.TransitionTypeEnum.SLIDE:
                // Stopping a coroutine skips its final steps, so the panel keeps whatever
                // position, scale or colour it had reached, and the new routine starts from its
                // own start values.
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                Vector2 fromPos = positions[(int)usedTransition.MoveFrom];
                Vector2 toPos = positions[(int)usedTransition.MoveTo];

                routine = moveRoutine(usedTransition.Duration, usedTransition.Easing, fromPos, toPos, true);

                StartCoroutine(routine);
                break;
            case CanvasTransition.TransitionTypeEnum.SLIDE_SCALE:
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                fromPos = positions[(int)usedTransition.MoveFrom];
                toPos = positions[(int)usedTransition.MoveTo];

                routine = slideScaleRoutine(usedTransition.Duration, usedTransition.Easing, fromPos, toPos, true);

                StartCoroutine(routine);

                break;
            case CanvasTransition.TransitionTypeEnum.FADE:
                // This return also skips the sound and the assignment of shown, which is already
                // true.
                if (shown)
                {
                    return;
                }

                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                routine = fadeRoutine(usedTransition.Duration, ShowTransition.Easing, 1, true);
                StartCoroutine(routine);
                break;
            case CanvasTransition.TransitionTypeEnum.NONE:
            default:
                // With no animation, the graphics are re-read after activation so later fades use
                // the current colours. A transition still running is stopped, as a hide would
                // deactivate the panel later, and the colours it left part faded are put back first.
                if (routine != null)
                {
                    StopCoroutine(routine);
                    routine = null;
                    for (int k = 0; k < maskableGraphics.Length; k++)
                    {
                        if (maskableGraphics[k] != null)
                        {
                            maskableGraphics[k].color = maskableGraphicsOriginalCol[k];
                        }
                    }
                }
                usedPanel.SetActive(true);

                refreshMaskableGraphics();

                if (OnTransitionOver != null)
                {
                    OnTransitionOver();
                }
                break;
        }

        // Plays on every path that reaches here, so a slide or slide-and-scale show repeated while
        // already shown plays it again.
        if (AppearTransitionSound != null)
        {
            Utils.Helpers.AudioObject.Play(SFXManager.SFXUI, AppearTransitionSound);
        }

        shown = true;
    }
    /// <summary>
    /// The coroutine is not stored in routine, so a Show during the delay does not cancel the later
    /// Hide.
    /// </summary>
    public void DelayedHide(float delay)
    {
        StartCoroutine(DelayedHideRoutine(delay)); 
    }

    private System.Collections.IEnumerator DelayedHideRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        Hide();
    }

    /// <summary>
    /// OnDeactivate fires first. No check is made on shown, so calling this on a hidden canvas
    /// replays the hide transition and sound.
    /// </summary>
    public virtual void Hide()
    {
        if (OnDeactivate != null)
        {
            OnDeactivate();
        }

        GameObject usedPanel = getPanel();
        CanvasTransition usedTransition = GetHideTransition();

        switch (usedTransition.TransitionType)
        {
            case CanvasTransition.TransitionTypeEnum.SLIDE:
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                Vector2 fromPos = positions[(int)usedTransition.MoveFrom];
                Vector2 toPos = positions[(int)usedTransition.MoveTo];

                routine = moveRoutine(usedTransition.Duration, usedTransition.Easing, fromPos, toPos, false);

                StartCoroutine(routine);
                break;
            case CanvasTransition.TransitionTypeEnum.SLIDE_SCALE:
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                fromPos = positions[(int)usedTransition.MoveFrom];
                toPos = positions[(int)usedTransition.MoveTo];

                routine = slideScaleRoutine(usedTransition.Duration, usedTransition.Easing, fromPos, toPos, false);

                StartCoroutine(routine);

                break;
            case CanvasTransition.TransitionTypeEnum.FADE:
                if (routine != null)
                {
                    StopCoroutine(routine);
                }
                routine = fadeRoutine(usedTransition.Duration, usedTransition.Easing, 0, false);
                StartCoroutine(routine);
                break;
            case CanvasTransition.TransitionTypeEnum.NONE:
            default:
                if (usedPanel == null)
                {
                    usedPanel = getPanel();
                }

                usedPanel.SetActive(false);

                if (OnTransitionOver != null)
                {
                    OnTransitionOver();
                }
                break;
        }

        // Cleared before the animation finishes, so Update and the state handler treat the canvas
        // as hidden at once.
        shown = false;
        if (DisappearTransitionSound != null)
        {
            Utils.Helpers.AudioObject.Play(SFXManager.SFXUI, DisappearTransitionSound);
        }
    }

    /// <summary>
    /// A fade-out lerps each graphic from its stored colour towards toCol. A fade-in lerps each
    /// graphic from its stored colour at alpha 0 up to that colour. Example: with duration 0.5, on
    /// the frame where i is 0.25, t is 0.5 and the lerp factor is easing(0.5). A duration of 0 or
    /// less skips the loop, and the final colours are set at once.
    /// </summary>
    private System.Collections.IEnumerator fadeRoutine(float duration, AnimationCurve easing, float targetAlpha, bool enabledisable)
    {
        Color fromCol = Color.white;
        GameObject panel = getPanel();

        // A panel still active is one whose hide was cut short: its colours are part faded, so
        // the originals read before are kept.
        if (deactivateWholeGameObject && enabledisable && !panel.activeSelf)
        {
            panel.SetActive(true);
            refreshMaskableGraphics();
        }

        // toCol takes its colour from the first graphic found, with alpha replaced by targetAlpha.
        // With no graphics it stays white.
        if (maskableGraphics != null && maskableGraphics.Length > 0)
        {
            if (maskableGraphics.First() != null)
            {
                fromCol = maskableGraphics.First().color;
            }
        }

        Color toCol = fromCol;
        toCol.a = targetAlpha;

        float t = 0, perc = 0;

        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            t = Mathf.InverseLerp(0, duration, i);
            perc = easing.Evaluate(t);


            if (targetAlpha < 1)
            {
                for (int k = 0; k < maskableGraphics.Length; k++)
                {
                    if (maskableGraphics[k] == null)
                    {
                        continue;
                    }
                    maskableGraphics[k].color = Color.Lerp(maskableGraphicsOriginalCol[k], toCol, perc);
                }

            }
            else
            {
                for (int k = 0; k < maskableGraphics.Length; k++)
                {
                    if (maskableGraphics[k] == null)
                    {
                        continue;
                    }

                    fromCol = maskableGraphicsOriginalCol[k];
                    fromCol.a = 0;

                    maskableGraphics[k].color = Color.Lerp(fromCol, maskableGraphicsOriginalCol[k], perc);
                }
            }
            yield return null;
        }

        // After the loop every graphic is set to its end colour, because i can pass duration
        // before the easing reaches 1.
        if (targetAlpha < 1)
        {
            for (int k = 0; k < maskableGraphics.Length; k++)
            {
                if (maskableGraphics[k] == null)
                {
                    continue;
                }
                maskableGraphics[k].color = toCol;
            }

        }
        else
        {
            for (int k = 0; k < maskableGraphics.Length; k++)
            {
                if (maskableGraphics[k] == null)
                {
                    continue;
                }

                maskableGraphics[k].color = maskableGraphicsOriginalCol[k];
            }
        }

        // The panel is switched off and then given back its stored colours, so it is not visible
        // while restored and the next show starts from the originals.
        if (deactivateWholeGameObject && !enabledisable)
        {
            panel.SetActive(false);

            for (int k = 0; k < maskableGraphics.Length; k++)
            {
                if (maskableGraphics[k] == null)
                {
                    continue;
                }

                maskableGraphics[k].color = maskableGraphicsOriginalCol[k];
            }
        }

        if (OnTransitionOver != null)
        {
            OnTransitionOver();
        }

        // Cleared only on a natural finish. A coroutine stopped by Show or Hide never gets here,
        // but its replacement overwrites routine.
        routine = null;
    }

    /// <summary>
    /// Lerps the panel's anchoredPosition between two entries of positions, snaps it to toPos at
    /// the end, and on a hide switches the panel off when deactivateWholeGameObject is set. The
    /// panel stays at toPos until the next slide moves it.
    /// </summary>
    private System.Collections.IEnumerator moveRoutine(float duration, AnimationCurve easing, Vector2 fromPos, Vector2 toPos,bool enabledisable)
    {
        GameObject pan = getPanel();

        if (deactivateWholeGameObject && enabledisable)
        {
            pan.SetActive(true);
            refreshMaskableGraphics();
        }

        float t = 0, perc = 0;
        RectTransform panel = pan.GetComponent<RectTransform>();

        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            t = Mathf.InverseLerp(0, duration, i);
            perc = easing.Evaluate(t);

            panel.anchoredPosition = Vector2.Lerp(fromPos, toPos, perc);
            yield return null;
        }

        panel.anchoredPosition = toPos;
        if (deactivateWholeGameObject && !enabledisable)
        {
            pan.SetActive(false);
        }

        if (OnTransitionOver != null)
        {
            OnTransitionOver();
        }

        routine = null;
    }
    /// <summary>
    /// Works like moveRoutine but also scales the panel from 0 to 1 on a show and from 1 to 0 on a
    /// hide. For example, a lerp factor of 0.5 gives a scale of 0.5. The final scale and position
    /// are set after the loop.
    /// </summary>
    private System.Collections.IEnumerator slideScaleRoutine(float duration, AnimationCurve easing, Vector2 fromPos, Vector2 toPos, bool enabledisable)
    {
        GameObject pan = getPanel();
        if (deactivateWholeGameObject && enabledisable)
        {
            pan.SetActive(true);
            refreshMaskableGraphics();
        }

        Vector3 scaleFrom = Vector3.zero;
        Vector3 scaleTo = Vector3.one;

        if (!enabledisable)
        {
            scaleFrom = Vector3.one;
            scaleTo = Vector3.zero;
        }

        float t = 0, perc = 0;
        RectTransform panel = pan.GetComponent<RectTransform>();

        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            t = Mathf.InverseLerp(0, duration, i);
            perc = easing.Evaluate(t);

            panel.anchoredPosition = Vector2.Lerp(fromPos, toPos, perc);
            panel.localScale = Vector3.Lerp(scaleFrom, scaleTo, perc);

            yield return null;
        }

        panel.anchoredPosition = toPos;
        panel.localScale = scaleTo;

        if (deactivateWholeGameObject && !enabledisable)
        {
            pan.SetActive(false);
        }

        if (OnTransitionOver != null)
        {
            OnTransitionOver();
        }

        routine = null;
    }
}
