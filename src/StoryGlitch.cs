using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class StoryGlitch : MonoBehaviour
{

	public static StoryGlitch Instance;

	public float LifeTime = 18;

	public bool Inverted;

	public float CrossFadeDuration;
	private AudioSource first;
	private AudioSource second;

	private Camera myCam;

	private IEnumerator CrossFadeRoutineCache;


	void Awake () {

		SceneManager.sceneLoaded += onSceneLoaded;

		myCam = gameObject.GetComponentInChildren<Camera>();
		// Expects at least two AudioSource components on this object: the first plays before a
		// crossfade, the second after.
		first = GetComponents<AudioSource>()[0];
		second = GetComponents<AudioSource>()[1];

		if (Instance == null)
            Instance = this;

		if (Inverted) {
			// When Inverted, this object's listener is removed, presumably so it does not coexist
			// with a listener from another loaded scene.
			Destroy(myCam.GetComponent<AudioListener>());

		}

		// Object destroys itself after LifeTime seconds, e.g. 18 by default.
		Invoke("DestroyMe",LifeTime);
	}



	/// <summary>
	/// Crossfade between background 2 Audio Tracks.
	/// First Track is used before Crossfade Call, second one after.
	/// </summary>
	public void CrossFade(  )
	{
		if (CrossFadeRoutineCache != null)
			StopCoroutine(CrossFadeRoutineCache);
		CrossFadeRoutineCache = CrossFadeRoutine();
		StartCoroutine(CrossFadeRoutineCache);
	}

	IEnumerator CrossFadeRoutine () {
		float startFirst = first.volume;
		float endFirst = 0;
		// The second track always rises from silence to full volume, while the first fades from
		// its current volume.
		float startSecond =0;
		float endSecond = 1;
		// The second track starts with the fade, so its rising volume is heard; one already
		// playing goes on.
		if (!second.isPlaying)
			second.Play();
		for (float f = 0; f < CrossFadeDuration; f+=Time.deltaTime)
		{
			float l = Mathf.InverseLerp(0,CrossFadeDuration,f);
			first.volume = Mathf.Lerp(startFirst,endFirst,l);
			second.volume = Mathf.Lerp(startSecond, endSecond,l);
			yield return null;
		}
		first.volume = endFirst;
		second.volume = endSecond;
		CrossFadeRoutineCache = null;
	}

	void onSceneLoaded (Scene scene, LoadSceneMode loadSceneMode) {

		// A scene that loads without becoming the active one (for example additively) marks this
		// instance as Inverted.
		if (SceneManager.GetActiveScene().buildIndex != scene.buildIndex) {
			Inverted = true;
			// Known only now, after Awake, so the listener is removed here as well.
			Destroy(myCam.GetComponent<AudioListener>());
		}

	}

	void DestroyMe () {
		// Unsubscribes before destroying because the scene-loaded event is static and would
		// otherwise keep calling a destroyed object.
		SceneManager.sceneLoaded -= onSceneLoaded;
		Destroy(gameObject);
	}

	
}
