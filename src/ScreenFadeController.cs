using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage fade in and out to hide the view transition beetween the identical scenes while scrolling the view
/// </summary>
public class ScreenFadeController: MonoBehaviour
{
	public float FadeToBlackDuration = 1f;
	public float FadeToGameDuration = 1f;
	public AnimationCurve FadeToBlackEasing;
	public AnimationCurve FadeToGameEasing;

	private Color[] originalColors;
	private MaskableGraphic[] graphics;
	public Image Fader;

	
	private bool isBlack = false;
	public bool IsBlack
		{
			get {return isBlack;}
		}
	private IEnumerator fadeRoutineObj;
	void Awake () {

		// Only a root object can be kept across scene loads, so a child fader is left to its
		// parent.
		if (transform.parent == null)
			DontDestroyOnLoad(gameObject);

		// Stores each graphic's starting colour so fades change only alpha and keep the tint;
		// index i in both arrays refers to the same graphic.
		graphics = GetComponentsInChildren<MaskableGraphic>();
		List<Color> tc = new List<Color>();
		foreach (MaskableGraphic item in graphics)
		{
			tc.Add(item.color);
		}
		originalColors = tc.ToArray();
	}


	void Start () {
        Evdarel.GameView.OnFadeToBlack +=onFadeToBlack;
        Evdarel.GameView.OnFadeToGame +=onFadeToGame;
    }

    void OnDestroy () {
        Evdarel.GameView.OnFadeToBlack -=onFadeToBlack;
        Evdarel.GameView.OnFadeToGame -=onFadeToGame;
    }




    void onFadeToBlack ()
    {
        fadeToBlack();
    }
    void onFadeToGame ()
    {
        fadeToGame();
    }

    void fadeToBlack () {
    // Ignores requests that would not change state; isBlack changes only when a fade completes, so
    // a second fade to black during an unfinished one restarts it, and one during a fade to the game
    // turns it back.
    if (isBlack && fadeRoutineObj == null) return;
        if (fadeRoutineObj != null)
            StopCoroutine(fadeRoutineObj);
        fadeRoutineObj = fadeRoutine(0,1,FadeToBlackDuration,FadeToBlackEasing);
        StartCoroutine(fadeRoutineObj);
    }
    void fadeToGame () {
        if (!isBlack && fadeRoutineObj == null) return;
        if (fadeRoutineObj != null)
            StopCoroutine(fadeRoutineObj);
        fadeRoutineObj = fadeRoutine(1,0,FadeToGameDuration,FadeToGameEasing);
        StartCoroutine(fadeRoutineObj);
    }

    void setAlpha (float alpha) {
        for (int i = 0; i < graphics.Length; i++)
        {
            Color newColor = originalColors[i];
            newColor.a = alpha;
            graphics[i].color = newColor;
        }
    }

	IEnumerator fadeRoutine (float fromC, float toC, float duration, AnimationCurve easing) {

        // Alpha starts at fromC because of the first loop step (l = 0), not this initial value.
        float alpha = 0;
        float l;
        for (float f = 0; f < duration; f+=Time.deltaTime)
        {
            l = Mathf.InverseLerp(0,duration,f);
            float eased = easing.Evaluate(l);
            alpha = Mathf.Lerp(fromC,toC,eased);
            setAlpha(alpha);
            yield return null;
        }

        alpha = toC;
        setAlpha(alpha);
        // The state is set from the target alpha: fading to 0 means visible game, to 1 means
        // black.
        if (toC <0.5) isBlack = false;
        else isBlack = true;
        fadeRoutineObj = null;
	}



    void Update () {
	}
	
}
