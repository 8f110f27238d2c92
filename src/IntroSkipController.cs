using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Hold-to-skip for the intro: holding input for IntroSkipTime seconds calls Skip on the scene's
/// AnimationEventRelais.
/// </summary>
public class IntroSkipController : MonoBehaviour
{
    public float IntroSkipTime = 2.0f;
    public Image Middleline;
    public float MoveOutDuration;
    public AnimationCurve MoveOutEasing;

    private RandomUILinePathFinder[] Lines;

    private UICanvas myUICanvas;
    private AnimationEventRelais relais;

    private bool allowSkip = true;

    public Text TapToSkip;

    private float holdTime;

    /// <summary>
    /// Static, so the state survives across instances and scenes; it is set back to true on every
    /// scene load.
    /// </summary>
    private static bool inIntro = true;
    public static bool InIntro
    {
        get { return inIntro; }
    }

    private static bool inOutro = false;
    public static bool InOutro
    {
        get { return inOutro; }
    }

    public static void Skipped()
    {
        inIntro = false;
    }

    private void onLevelLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // Looks up the relay again after each scene load, because the old reference belongs to the
        // previous scene.
        relais = Object.FindObjectOfType<AnimationEventRelais>();
        inIntro = true;
    }

    public void MoveOut(RectTransform rect, Vector2 target, float duration)
    {
        StartCoroutine(moveOut(rect, target, duration));
    }

    private IEnumerator moveOut(RectTransform rect, Vector2 target, float duration)
    {
        Vector2 origin = rect.anchoredPosition;
        // Eases anchoredPosition from where it started towards target along MoveOutEasing.
        for (float f = 0; f < duration; f += Time.deltaTime)
        {
            float ratio = Mathf.InverseLerp(0, duration, f);
            float eased = MoveOutEasing.Evaluate(ratio);
            rect.anchoredPosition = Vector2.Lerp(origin, target, eased);
            yield return null;
        }

        // Snaps to the target exactly, because the loop can end before the ratio reaches 1.
        rect.anchoredPosition = target;
    }

    void Awake()
    {
        myUICanvas = GetComponent<UICanvas>();

        SceneManager.sceneLoaded += onLevelLoaded;

        TapToSkip.text = Lang.Instance.GetText("01_TAP_TO_SKIP");

        Evdarel.GameController.OnGameStateChanged += onGameStateChanged;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= onLevelLoaded;
        Evdarel.GameController.OnGameStateChanged -= onGameStateChanged;
    }

    private void onGameStateChanged(Evdarel.GameController.State e)
    {
        switch (e)
        {
            case Evdarel.GameController.State.LEVELSTART_SCREEN:
                allowSkip = true;
                break;
            // Skipping is blocked while the options or pause screen is open, so input there does
            // not skip the intro.
            case Evdarel.GameController.State.OPTIONS_SCREEN:
            case Evdarel.GameController.State.PAUSE_SCREEN:
                allowSkip = false;
                break;
            default:
                allowSkip = true;
                break;
        }
    }

    void Update()
    {
        if (!myUICanvas.IsVisible || !allowSkip)
        {
            return;
        }

        // Any held key or touch counts as holding; releasing resets progress to zero.
        if (Input.anyKey || Input.touchCount > 0)
        {
            if (relais == null)
            {
                // Found lazily the first time, in case no scene load has happened since Awake.
                relais = GameObject.FindObjectOfType<AnimationEventRelais>();
            }

            // Once holdTime reaches IntroSkipTime, Skip is called on every frame that the input
            // stays held.
            if (holdTime >= IntroSkipTime)
            {
                TapToSkip.text = string.Empty;
                relais.Skip();
                Middleline.fillAmount = 0.0f;
            }
            else
            {
                TapToSkip.text = Lang.Instance.GetText("01_SKIPPING");
                holdTime += Time.deltaTime;
                // fillAmount is the share of IntroSkipTime held so far, so the bar is full when the
                // skip happens.
                Middleline.fillAmount = holdTime / IntroSkipTime;
            }
        }
        else
        {
            holdTime = 0;
            TapToSkip.text = Lang.Instance.GetText("01_TAP_TO_SKIP");
            Middleline.fillAmount = 0.0f;
        }
    }

    private void animateLines(float l, bool regenerate = false)
    {
        foreach (RandomUILinePathFinder rl in Lines)
        {
            rl.AnimatePath(l);
            if (regenerate)
            {
                rl.RegeneratePath();
            }
        }
    }
}
