/*
 * Each time the object is enabled, the sprite is reset to its original colour and its alpha is
 * faded to zero over Duration seconds, shaped by Easing; disabling it stops the fade part way.
 */
using System.Collections;
using UnityEngine;

public class AutoFadeOut : MonoBehaviour
{
	public float Duration;
	public AnimationCurve Easing;
    public SpriteRenderer Renderer;
    Color originalCol;

	private IEnumerator fadeRoutine;

	private void Awake()
	{
		originalCol = Renderer.color;
	}

	private void fadeOut()
	{
        Debug.Log("lets fade away...");
		Renderer.color = originalCol;
		if (fadeRoutine !=null) {
			StopCoroutine(fadeRoutine);
		}
		fadeRoutine = fadeOutRoutine();
		StartCoroutine(fadeRoutine);
	}

	private IEnumerator fadeOutRoutine() { 
		Color targCol = originalCol;
		targCol.a = 0;
		for (float time = 0; time < Duration; time+= Time.deltaTime)
		{
			// Elapsed time is mapped to 0..1, so with Duration 2 and time 0.5 the curve is sampled
			// at 0.25.
			var a = Mathf.InverseLerp(0, Duration, time);
					var t = Easing.Evaluate(a);
			Renderer.color = Color.Lerp(originalCol, targCol, t);
			yield return null;
		}
		// The loop can end before the curve reaches 1, so the fully transparent colour is set
		// here; with a Duration of zero or less, this is the only step.
		Renderer.color = targCol;
		fadeRoutine = null;
	}

	private void OnEnable()
	{
		fadeOut();
	}

	private void OnDisable()
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
			fadeRoutine = null;
		}
	}


}
