/*
 * Plays the levels through command scripts run by StartProgram.FromMenu, each a chain of ";
 * "-separated commands, and checks that the returned log holds the expected lines in the given
 * order. Two tests instead build a small scene through Host and drive components by hand. Helpers
 * give the script prefix that reaches a level and a data folder with dev mode on. Tests that pass
 * their own folder read the save file back from it afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using Evdarel;
using UnityEngine;
using Utils.Helpers;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Runs once, before the class is first used, so GAME_DATA_DIR names one new folder for the
	/// whole class.
	/// </summary>
	static LevelTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>From the main menu through the level select and the loading screen to the level's start.</summary>
	public static string ToLevelStart(int level) { return "click LevelSelectButton; click Level_" + level + "; wait 1; click DetailPlayButton; wait 1; click LoadContinueButton; "; }

	/// <summary>Into the level, past its intro.</summary>
	public static string IntoLevel(int level) { return ToLevelStart(level) + "wait 5.5; "; }

	/// <summary>A data folder with the devmode pref on, so every level can be played.</summary>
	public static string DevModeDir()
	{
		string dir = StartProgram.NewDataDir();
		// TrimEndingDirectorySeparator puts the prefs file beside the folder, so "x/" gives
		// "x.prefs" rather than "x/.prefs". The file holds one tab-separated entry for devmode
		// with 1.
		File.WriteAllText(Path.TrimEndingDirectorySeparator(dir) + ".prefs", "i\tdevmode\t1\n");
		return dir;
	}

	[Fact]
	public void ALevelLoadsBehindTheLoadingScreenAndWaitsAtNinetyPercentForContinue()
	{
		string output = StartProgram.FromMenu("click LevelSelectButton; click Level_1; wait 1; click DetailPlayButton; wait 5; state; texts; click LoadContinueButton; wait 0.1; state");
		StartProgram.InOrder(output, "state: LOADING", "loading: 10%", "loading: 80%", "state: LOADED_CONFIRM", "loading: 100%",
			"state: LOADED_CONFIRM, scene: 00_START", "LoadingTitle: The Yard", "LoadingText: Find your way across the yard.", "LoadContinueButtonLabel: Continue",
			"scene loaded: 01_Level (Single)", "state: LEVELSTART_SCREEN", "state: LEVELSTART_SCREEN, scene: 01_Level, node: Node_Start");
		// Progress is logged at 10%, 80%, then 100% right after LOADED_CONFIRM and before Continue
		// is clicked. A 90% line anywhere fails the test, and 01_Level loads only after the click.
		Assert.DoesNotContain("loading: 90%", output);
	}

	[Fact]
	public void TheIntroShowsItsStoryAndEndsOnTheGameCameraOrIsSkippedByAHold()
	{
		string played = StartProgram.FromMenu(ToLevelStart(1) + "wait 0.5; state; wait 5; state");
		StartProgram.InOrder(played, "state: LEVELSTART_SCREEN, scene: 01_Level, node: Node_Start, camera: none at (0.0, 24.0, -20.0)",
			"intro story: Story_Intro_1", "state: GAME_SCREEN", "camera: VCam_Game", "state: GAME_SCREEN, scene: 01_Level, node: Node_Start, camera: VCam_Game at (0.0, 12.0, -8.0)");

		// Holding ends the intro sooner: 0.5 plus 2.2 seconds of hold, 2.7 in all, reach
		// GAME_SCREEN, where waiting takes 5.5.
		string skipped = StartProgram.FromMenu(ToLevelStart(1) + "hold 0.5; state; hold 2.2; state");
		StartProgram.InOrder(skipped, "state: LEVELSTART_SCREEN, scene: 01_Level", "state: GAME_SCREEN", "camera: VCam_Game", "state: GAME_SCREEN, scene: 01_Level");
	}

	[Fact]
	public void AnIntroWhoseAnimatorWentWithTheFinishedLevelStillTakesAHardReset()
	{
		Host.RegisterScene(45, "TestIntro", null);
		Host.LoadFirstScene(45);
		var intro = new GameObject("Intro");
		intro.AddComponent<Animator>();
		AnimationEventRelais relay = intro.AddComponent<AnimationEventRelais>();
		Host.Frame();
		// The level is finished while the intro object is still in the scene, and a frame passes.
		// The test has no assert, so it passes if ResetMe(true) then returns without throwing.
		LevelFinishedNodeEffect.OnLevelFinished();
		Host.Frame();
		relay.ResetMe(true);
		UnityEngine.Object.DestroyImmediate(intro);
	}

	[Fact]
	public void TheLevelSelectLocksLevelsNotReachedUnlessInDevModeAndFillsTheDetail()
	{
		string dir = StartProgram.NewDataDir();
		// Level = 2 leaves levels 1 and 2 open and 3 locked. LevelInfo[0] holds level 1's stats.
		var save = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true, Level = 2 };
		save.LevelInfo[0].NodePercentage = 80f;
		save.LevelInfo[0].LevelTime = 75f;
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), save);
		// Level_3 is clicked first. Being locked, it only logs an error, and the script goes on to
		// Level_1.
		string output = StartProgram.FromMenu("click LevelSelectButton; click Level_3; click Level_1; wait 1; texts; click Level_2; wait 1; texts", dir);
		// 75 seconds read "1 min 15 sec". 80% fills two stars and shows the third as an outline,
		// matching the rating test's thresholds of 50 and 75.
		StartProgram.InOrder(output, "error: no active, interactable button named 'Level_3'", "state: LEVEL_DETAIL_SCREEN", "Level_3Locked: Locked",
			"DetailLevelName: The Yard", "DetailTime: 1 min 15 sec", "DetailPercentage: 80%", "DetailSecrets: 0 / 3",
			"Star1: *", "Star2: *", "Star3Outline: -", "Rating_1Progress: 80% complete", "DetailLevelName: The Docks", "DetailPercentage: 0%");
		Assert.DoesNotContain("Level_2Locked", output);
		Assert.DoesNotContain("DetailPlayButtonLocked", output);

		string devMode = StartProgram.FromMenu("click LevelSelectButton; click Level_6; wait 1; texts; click DetailPlayButton; wait 1; state", DevModeDir());
		StartProgram.InOrder(devMode, "DetailLevelName: The Core", "state: LOADING");
		Assert.DoesNotContain("Locked: Locked", devMode);
	}

	[Fact]
	public void FinishingALevelSavesItsStatsReachesTheNextAndClearsItsCheckpoint()
	{
		string dir = StartProgram.NewDataDir();
		string output = StartProgram.FromMenu(IntoLevel(1) + "swipe down; wait 1.5; texts; swipe down; wait 4; click LoadContinueButton; wait 0.5; state", dir);
		StartProgram.InOrder(output, "node: Node_Down", "SavingText: Saving...", "SAVED GAME!", "node: Node_Finish", "node: Node_RunOut",
			"state: LOADING", "state: LOADED_CONFIRM", "scene loaded: 02_Level (Single)", "state: LEVELSTART_SCREEN", "state: LEVELSTART_SCREEN, scene: 02_Level");
		var save = (PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"));
		Assert.Equal(2, save.Level);
		int shown = int.Parse(System.Text.RegularExpressions.Regex.Match(output, @"PathPercent: (\d+)%").Groups[1].Value);
		// shown with 2 nodes discovered, saved with 3
		Assert.Equal(shown, Mathf.RoundToInt(save.LevelInfo[0].NodePercentage * 2 / 3));
		Assert.Equal(1, save.LevelInfo[0].FoundCheckpoints);
		Assert.True(save.LevelInfo[0].LevelTime > 7f);
		Assert.False(File.Exists(Path.Combine(dir, "levelProgress_1_0.sg")));
	}

	[Fact]
	public void AfterTheLastLevelTheGameGoesBackToTheMainMenu()
	{
		// Level 6 has no next level, so finishing it loads 00_START and the main menu.
		string output = StartProgram.FromMenu(IntoLevel(6) + "swipe right; wait 1.5; swipe right; wait 4; state", DevModeDir());
		StartProgram.InOrder(output, "scene loaded: 06_Level (Single)", "node: Node_Finish", "state: LOADING", "scene requested: 8",
			"scene loaded: 00_START (Single)", "state: MAINMENU_SCREEN", "state: MAINMENU_SCREEN, scene: 00_START");
	}

	[Fact]
	public void TheMainMenuButtonOfThePauseScreenLoadsTheStartScene()
	{
		string output = StartProgram.FromMenu(IntoLevel(1) + "click PauseButton; click PauseMainMenuButton; click YesButton; wait 2; state");
		StartProgram.InOrder(output, "state: PAUSE_SCREEN", "state: CONFIRM_MAINMENU", "state: LOADING", "scene requested: 8",
			"scene loaded: 00_START (Single)", "state: MAINMENU_SCREEN", "state: MAINMENU_SCREEN, scene: 00_START");
	}

	[Fact]
	public void TheMusicFollowsTheSceneAndTheLowPassFollowsTheState()
	{
		// Low-pass stages expected: 22000 Hz at resonance 1 in the menu and in play, 2500 Hz at
		// 1.5 while loading, and 800 Hz at 3 while paused.
		string output = StartProgram.FromMenu("click LevelSelectButton; click Level_1; wait 1; click DetailPlayButton; wait 2; click LoadContinueButton; wait 5.5; "
			+ "click PauseButton; wait 1.5; click ResumeButton; wait 1.5");
		StartProgram.InOrder(output, "music: MenuMusic", "low-pass: 22000 Hz, resonance 1", "state: LOADING", "low-pass: 2500 Hz, resonance 1.5",
			"scene loaded: 01_Level", "music: Level1Music", "low-pass: 22000 Hz, resonance 1", "state: PAUSE_SCREEN", "low-pass: 800 Hz, resonance 3",
			"state: GAME_SCREEN", "low-pass: 22000 Hz, resonance 1");
	}

	[Fact]
	public void TheRatingShowsOutlinesFromAnyProgressAndAStarAtFiftySeventyFiveAndAHundredPercent()
	{
		Host.RegisterScene(46, "TestRating", null);
		Host.LoadFirstScene(46);
		var level = ScriptableObject.CreateInstance<LevelModel>();
		level.UnityScene = new SceneField();
		// m_BuildIndex is private, so reflection sets it to 2. The loop below writes LevelInfo[1],
		// the entry a level at build index 2 must read.
		typeof(SceneField).GetField("m_BuildIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(level.UnityScene, 2);
		PlayerProgress.CurrentProgress = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion);
		var go = new GameObject("Rating");
		// The object stays inactive while Level and the stars are assigned, so the controller's
		// Awake and OnEnable run only at SetActive(true), with them in place.
		go.SetActive(false);
		var stars = new LevelRatingController.Star[3];
		for (int i = 0; i < 3; i++) stars[i] = new LevelRatingController.Star { Locked = new GameObject("Outline"), Unlocked = new GameObject("Fill") };
		var rating = go.AddComponent<LevelRatingController>();
		rating.Level = level;
		rating.Star1 = stars[0]; rating.Star2 = stars[1]; rating.Star3 = stars[2];
		go.SetActive(true);
		// Each row gives a percent, whether the outlines show, and how many stars fill. 0 shows
		// nothing, any progress shows the outlines, and stars fill at 50, 75 and 100, so 74.9
		// fills one and 99 fills two.
		foreach (var (percent, outlines, filled) in new[] { (0f, false, 0), (30f, true, 0), (50f, true, 1), (74.9f, true, 1), (75f, true, 2), (99f, true, 2), (100f, true, 3) })
		{
			PlayerProgress.CurrentProgress.LevelInfo[1].NodePercentage = percent;
			// The stars are checked right after this call with no frame between, so the controller
			// has to update within OnProgressSaved.
			PlayerProgress.OnProgressSaved();
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(outlines, stars[i].Locked.activeSelf);
				Assert.Equal(i < filled, stars[i].Unlocked.activeSelf);
			}
		}
		UnityEngine.Object.DestroyImmediate(go);
	}
}
