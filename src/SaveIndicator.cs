/*
 * Each progress save shows the saving image, fills it from empty to full over ShowDuration, holds
 * it full for ShowAfterSaved seconds, then hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveIndicator : MonoBehaviour {
	public Text SavingText;
	public Image SavingImage;

	public float ShowDuration = 1;
	public float ShowAfterSaved = 1;
	private IEnumerator routineCache;
	void Awake () {
		LevelProgress.OnProgressSaved += onSaved;
	}

	void OnDestroy () {
		LevelProgress.OnProgressSaved -= onSaved;
	}

	void onSaved () {
		// A save during a running display restarts it from empty instead of running a second
		// coroutine on the same image.
		if (routineCache != null)
			StopCoroutine(routineCache);
		routineCache = showRoutine();
		StartCoroutine(routineCache);
	}

	IEnumerator showRoutine () {
		SavingImage.gameObject.SetActive(true);
		float f = 0, l = 0;
		for (f = 0; f < ShowDuration; f+=Time.deltaTime)
		{
			l = Mathf.InverseLerp(0,ShowDuration, f);
			SavingImage.fillAmount = l;
			yield return null;
		}
		// The loop ends before the fill reaches full, so it is completed here.
		SavingImage.fillAmount = 1;
		yield return new WaitForSeconds(ShowAfterSaved);
		SavingImage.gameObject.SetActive(false);
		routineCache = null;
	}

}
