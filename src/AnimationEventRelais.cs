/*
 * Plays the intro camera animation when the level start screen is reached. When the animation, a
 * timer or a skip calls Switch, it hands over to TargetCamera and starts the main game through
 * GameView. Skip and AbortFromLoad both stop the animator and report each intro story through
 * OnLogStory. The skipped flag makes Skip run only once until a hard ResetMe clears it, and the
 * subscriptions made in Start are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using Evdarel.CameraManagement;
using UnityEngine;

public class AnimationEventRelais : MonoListener
{
	public GameController.State TargetState;
	public GameObject TargetCamera;
	public bool AllowSkip;

	Animator myAnimator;
	/// <summary>
	/// Passed to CameraManager.ChangeTo; set by Skip and AbortFromLoad and cleared only by a hard
	/// reset.
	/// </summary>
	bool skipped;


	/// <summary>
	/// Pending delayed switch, kept so that a newer delayed request can stop it.
	/// </summary>
	IEnumerator switchRoutine;

	UICanvas storyCanvas;
	StoryController storyController;

	public List<StoryView> IntroStories;

	public static Action<StoryView, bool> OnStory;
	public static Action<StoryView> OnLogStory;

	public bool Skipped { get { return skipped; } set { skipped = true; } }

	void Start()
	{
		myAnimator = GetComponent<Animator>();

		myAnimator.StopPlayback();

		GameController.OnGameStateChanged += onGameStateChanged;
		LevelFinishedNodeEffect.OnLevelFinished += onLevelFinished;

		storyController = FindObjectOfType(typeof(StoryController)) as StoryController;
	}

	public void OnDestroy()
	{
		GameController.OnGameStateChanged -= onGameStateChanged;
		LevelFinishedNodeEffect.OnLevelFinished -= onLevelFinished;
	}

	void onLevelFinished()
	{
		// Once the animator is destroyed, myAnimator compares equal to null, so the intro is no
		// longer replayed and StopAnimator has nothing to stop.
		Destroy(myAnimator);
	}

	void onGameStateChanged(GameController.State e)
	{
		switch (e)
		{
			case GameController.State.LEVELSTART_SCREEN:
				// Coming back from the story or pause screen must not restart the intro; any other
				// arrival replays it from normalized time 0.
				if (GameView.Instance.LastState != GameController.State.STORY_SCREEN
					&& GameView.Instance.LastState != GameController.State.PAUSE_SCREEN
					&& myAnimator != null)
				{
					myAnimator.enabled = true;
					myAnimator.speed = 1;
					myAnimator.Play("IntroCamPos", 0, 0);
				}
				break;

			case GameController.State.GAME_SCREEN:
				break;
		}
	}


	public void Skip()
	{
		if (skipped)
		{
			return;
		}
		skipped = true;

		// skipped is already true here, so ChangeTo is told that the switch came from a skip.
		Switch();
		IntroSkipController.Skipped();
		StopAnimator();
		if (OnLogStory != null)
		{
			foreach (StoryView s in IntroStories)
			{
				OnLogStory(s);
			}
		}

		storyController.AbortStory();
	}

	// called when there is a save game loaded , stop the animator so that the new camera is set by code , not by animation
	public void AbortFromLoad()
	{
		StopAnimator();
		if (OnLogStory != null)
		{
			foreach (StoryView s in IntroStories)
			{
				OnLogStory(s);
			}
		}
		skipped = true;
		IntroSkipController.Skipped();
		GameView.Instance.MainGameStart(true);
	}

	void StopAnimator()
	{
		// Can run before Start, or after onLevelFinished destroyed the animator, so the component
		// is fetched again here; once destroyed there is none left to stop.
		if (myAnimator == null)
		{
			myAnimator = GetComponent<Animator>();
		}
		if (myAnimator != null)
		{
			myAnimator.StopPlayback();
			myAnimator.enabled = false;
		}
	}

	public override void ResetMe(bool hardreset)
	{
		if (hardreset)
		{
			skipped = false;

			StopAnimator();

			base.ResetMe(false);
		}
	}

	public void ShowStory(StoryView story)
	{
		if (OnStory != null)
		{
			OnStory(story, false);
		}
	}

	public void SwitchToCamera(float delay = 0)
	{
		if (delay > 0)
		{
			// Only the latest delay counts: calling SwitchToCamera(2) and then SwitchToCamera(1) a
			// second later gives one switch about two seconds after the first call.
			if (switchRoutine != null)
			{
				StopCoroutine(switchRoutine);
			}
			switchRoutine = SwitchToCameraRoutine(delay);
			StartCoroutine(switchRoutine);
		}
		else
		{
			Switch();
		}
	}

	IEnumerator SwitchToCameraRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		Switch();
		switchRoutine = null;
	}


	public void SwitchToCameraAnimationEvent()
	{
		Switch();
	}

	void Switch()
	{
		CameraManager.Instance.ChangeTo(TargetCamera, skipped);
		IntroSkipController.Skipped();
		GameView.Instance.MainGameStart(true);
	}
}
