/*
 * Checks the cheat codes two ways. The first four tests drive the whole game through StartProgram
 * scripts of taps, clicks, sticks and pinches, then match the printed lines in order. The last two
 * build a CheatSequence or a LevelManager in-process on a Host scene and call them directly. Those
 * two set static instances, and the second also sets GAME_DATA_DIR, then put them back at the end
 * so later tests start from the same state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils.Helpers;
using Xunit;

public class CheatTests
{
	// The codes on the screen's 3x3 grid (1920 x 1080, y up): corners clockwise from the top left, and back.
	const string CheatMenu = "tap 320 900; tap 1600 900; tap 1600 180; tap 320 180; ";
	/// <summary>
	/// The same four corners as CheatMenu in the reverse order, so neither code is a prefix of the
	/// other.
	/// </summary>
	const string FreeFly = "tap 320 180; tap 1600 180; tap 1600 900; tap 320 900; ";

	// ---- jobs, through the start program

	[Fact]
	public void TappingACodesSectorsInOrderFiresItAndBlinksItOnThePadAndAWrongTapStartsOver()
	{
		// The centre tap after two correct corners breaks the half-entered code, so only the full
		// CheatMenu code that follows may fire. The 3.5 s wait comes before texts, so the pad's
		// own text is expected to be gone by then.
		string output = StartProgram.FromMenu("tap 320 900; tap 1600 900; tap 960 540; " + CheatMenu + "wait 3.5; texts");
		StartProgram.InOrder(output, "TOP_LEFT", "TOP_RIGHT", "MIDDLE_CENTER", "TOP_LEFT", "TOP_RIGHT", "BOTTOM_RIGHT", "BOTTOM_LEFT", "Cheat activated",
			"pad: TOP_LEFT", "pad: TOP_RIGHT", "pad: BOTTOM_RIGHT", "pad: BOTTOM_LEFT", "pad shows: CHEAT MENU", "CheatMenuTitle: Cheats", "FreeFlyButtonLabel: Free camera");
		// Splitting on the marker gives one piece more than it has occurrences, so exactly one
		// piece after the first means the code fired once and not at the wrong tap.
		Assert.Single(output.Split("Cheat activated")[1..]);
		Assert.DoesNotContain("CheatPadText", output);
	}

	[Fact]
	public void TheCheatMenuTogglesAndItsButtonsUnlockLevelsAndAbilitiesAndClearTheSettings()
	{
		string dir = LevelTests.DevModeDir();
		// Each entry of the code prints the marker, so piece 1 is what follows the first entry and
		// piece 2 what follows the second. The menu shows after the first entry and is gone after
		// the second.
		string[] output = StartProgram.FromMenu(CheatMenu + "texts; click UnlockAllLevelsButton; click UnlockAllAbilitiesButton; click ClearPrefsButton; "
			+ CheatMenu + "texts; click LevelSelectButton; texts", dir).Split("Activate!!!");
		Assert.Contains("CheatMenuTitle: Cheats", output[1]);
		Assert.DoesNotContain("CheatMenuTitle", output[2]);
		// After the unlock clicks, level 6 is listed by name and carries no lock marker of its
		// own.
		StartProgram.InOrder(output[2], "state: LEVEL_SELECT_SCREEN", "Level_6Label: The Core", "LevelPlayButtonLocked");
		Assert.DoesNotContain("Level_6Locked", output[2]);
		// The dev-mode directory's slot 0 save is read back from disk, so the unlocks must have
		// been written and not only held in memory.
		var save = (PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"));
		Assert.Equal(6, save.Level);
		Assert.Equal(9, save.Abilities.Count);   // every ability asset
		Assert.Contains("ABILITY_GRAPPLINGHOOK", save.Abilities);
		// The prefs file sits beside the data directory (its path minus the trailing separator,
		// plus ".prefs"), and ClearPrefsButton must have removed the devmode entry from it.
		Assert.DoesNotContain("devmode", File.ReadAllText(Path.TrimEndingDirectorySeparator(dir) + ".prefs"));
	}

	[Fact]
	public void FreeFlyTakesTheCameraOffCinemachineTheSticksMoveAndTurnItAndTurningItOffGivesItBack()
	{
		// LeftStick moves the free camera and RightStick turns it. After FreeFlyButton switches
		// free fly off, the same stick command must fail because the stick is gone.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + FreeFly + "stick LeftStick 0 50 1; stick RightStick 50 0 2; "
			+ CheatMenu + "click FreeFlyButton; wait 0.1; state; stick LeftStick 0 50 1");
		// The 56.3° pitch is atan(12 / 8), looking from VCam_Game's (0, 12, -8) down to the
		// origin. The moved point (0, 8.7, -5.8) keeps the same 12 : 8 ratio, so LeftStick moved
		// the camera along its view line.
		StartProgram.InOrder(output, "Cheat activated", "stick LeftStick: camera at (0.0, 8.7, -5.8) turned (56.3, 0.0, 0.0)",
			"stick RightStick: camera at (0.0, 8.7, -5.8) turned (56.3, 9.2, 0.0)",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_Start, camera: VCam_Game at (0.0, 12.0, -8.0)", "error: no active stick named 'LeftStick'");
	}

	[Fact]
	public void WithPinchToZoomOnTwoFingersChangeTheLiveCamerasFieldOfViewWithinItsLimitsAndShowTheZoomUntilTheCameraChanges()
	{
		// The first pinch comes on the menu before PinchZoomToggle is switched on, and is expected
		// to leave the field of view at 40 with no indication. The four swipes with waits move to
		// VCam_Top and back before the last pinch.
		string output = StartProgram.FromMenu("pinch out; click OptionsButton; click PinchZoomToggle; click BackButton; " + LevelTests.IntoLevel(1)
			+ "pinch out; pinch out; pinch in 1; pinch in; pinch out; " + string.Concat(Enumerable.Repeat("swipe right; wait 1.5; ", 4)) + "pinch in");
		// The readings fit indication = (40 − fov) / 30: fov 20 gives 0.67, 10 gives 1.00, 30
		// gives 0.33, and 40 hides it. The second pinch out stops at 10, the lower limit, instead
		// of going on to 0. After the camera changes, the field of view is back at 40, so the last
		// pinch in stays there.
		StartProgram.InOrder(output, "pinch: field of view 40.0, zoom indication hidden", "camera: VCam_Game",
			"pinch: field of view 20.0, zoom indication shown at 0.67", "pinch: field of view 10.0, zoom indication shown at 1.00",
			"pinch: field of view 30.0, zoom indication shown at 0.33", "pinch: field of view 40.0, zoom indication hidden",
			"pinch: field of view 20.0, zoom indication shown at 0.67", "camera: VCam_Top", "camera: VCam_Game", "pinch: field of view 40.0, zoom indication hidden");
	}

	// ---- rules, in-process

	[Fact]
	public void CheatSequenceMapsTapsToTheGridColumnByColumnAndFiresASequenceOnlyWhenTappedInOrder()
	{
		// An empty scene gives the new GameObjects a loaded scene to live in.
		Host.RegisterScene(40, "TestEmpty", null);
		Host.LoadFirstScene(40);
		var go = new GameObject("Cheat test");
		var fired = new List<string>();
		// Local factory: each cheat adds its own label to fired when its UnityEvent is raised, so
		// the list records which codes fired and in what order.
		SequenceCheat Cheat(string label, params SequenceCheat.ControllerActions[] sequence)
		{
			var c = new SequenceCheat { Lable = label, ActionSequence = sequence.ToList(), OnCheatEntered = new UnityEngine.Events.UnityEvent() };
			c.OnCheatEntered.AddListener(() => fired.Add(label));
			return c;
		}
		var cheats = go.AddComponent<CheatSequence>();
		// One-step codes at the top left and bottom centre, plus a three-step code, so both a
		// single tap and an ordered sequence are covered.
		cheats.Cheats = new List<SequenceCheat>
		{
			Cheat("top left", SequenceCheat.ControllerActions.TOP_LEFT),
			Cheat("bottom centre", SequenceCheat.ControllerActions.BOTTOM_CENTER),
			Cheat("code", SequenceCheat.ControllerActions.MIDDLE_RIGHT, SequenceCheat.ControllerActions.BOTTOM_LEFT, SequenceCheat.ControllerActions.MIDDLE_CENTER),
		};
		// The DebugManager is added while its object is inactive, so Unity defers its Awake. The
		// static Instance is therefore set by hand.
		var debug = new GameObject("Debug");
		debug.SetActive(false);
		DebugManager.Instance = debug.AddComponent<DebugManager>();
		// Sector 4 is the middle cell: 1920 / 3 = 640 and 1080 / 3 = 360, so it spans (640, 360)
		// to (1280, 720).
		Assert.Equal(new Vector2(640, 360), cheats.Sectors[4].From);
		Assert.Equal(new Vector2(1280, 720), cheats.Sectors[4].To);

		// One tap is a touch in the Began phase held for two frames, then no touches for one
		// frame, so each call is a separate touch that starts and ends.
		void Tap(float x, float y) { Host.SetTouches(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began }); Host.Frame(); Host.Frame(); Host.SetTouches(); Host.Frame(); }
		// (100, 1000) falls in the top left cell and fires the one-step "top left" code.
		Tap(100, 1000);
		Tap(960, 100);
		// Top right replaces the code's third step, middle centre, so "code" must not fire and its
		// progress starts over.
		Tap(1800, 540); Tap(100, 100); Tap(1800, 1000);   // a wrong last step
		// The full sequence right after the broken one must fire "code" once more.
		Tap(1800, 540); Tap(100, 100); Tap(960, 540);
		Assert.Equal(new[] { "top left", "bottom centre", "code" }, fired);
		Object.DestroyImmediate(go);
		Object.DestroyImmediate(debug);
		// Clears the static so later tests do not reach the destroyed DebugManager.
		DebugManager.Instance = null;
	}

	[Fact]
	public void TheUnlockHandlersSetTheLevelReachedAndCollectTheAbilities()
	{
		AbilityModel Ability(string name) { return Host.Asset<AbilityModel>(name, a => a.AbilityName = name); }
		// Six level assets, each carrying one ability named LEVEL1 to LEVEL6, so the saved ability
		// names show which levels each handler collected.
		var levels = Enumerable.Range(1, 6).Select(i => Host.Asset<LevelModel>("Level" + i, l => l.AbilitiesInThisLevel.Add(Ability("LEVEL" + i)))).ToList();
		Host.RegisterScene(3, "TestLevel3", null);
		Host.LoadFirstScene(3);
		// The earlier GAME_DATA_DIR is kept so it can be restored at the end; the save goes to a
		// fresh directory.
		string dir = StartProgram.NewDataDir(), before = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		var go = new GameObject("Unlock test");
		// The object is inactive, so GameView and LevelManager are added without running Awake,
		// and their statics are assigned directly.
		go.SetActive(false);
		GameView.Instance = go.AddComponent<GameView>();
		LevelManager manager = LevelManager.Instance = go.AddComponent<LevelManager>();
		manager.levels = levels;
		PlayerProgress.SetSlot(0);
		// Reads the slot 0 save back from disk on each call, so every check sees what the handler
		// last wrote.
		List<string> Saved() { return ((PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"))).Abilities; }

		// With scene 3 loaded, the expected result is level 2 reached, with the abilities of
		// levels 1 and 2.
		manager.UnlockUntilHere();
		Assert.Equal(2, PlayerProgress.CurrentProgress.Level);
		Assert.Equal(new[] { "LEVEL1", "LEVEL2" }, Saved());

		// Unlocking the levels sets level 6 and leaves no abilities. It also marks the found
		// secret texts 0 to 4, flattened across all LevelInfo entries.
		manager.UnlockAllLevels();
		Assert.Equal(6, PlayerProgress.CurrentProgress.Level);
		Assert.Empty(Saved());
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, PlayerProgress.CurrentProgress.LevelInfo.SelectMany(l => l.FoundSecretTexts));

		// Unlock-everything keeps level 6 and collects LEVEL1 to LEVEL5 but not LEVEL6.
		manager.UnlockAllEverything();
		Assert.Equal(6, PlayerProgress.CurrentProgress.Level);
		Assert.Equal(new[] { "LEVEL1", "LEVEL2", "LEVEL3", "LEVEL4", "LEVEL5" }, Saved());

		manager.UnlockAllAbilities();
		// The expected set is every AbilityModel loaded at this point, with names deduplicated and
		// sorted, so assets made by other tests count too.
		Assert.Equal(Resources.FindObjectsOfTypeAll<AbilityModel>().Select(a => a.AbilityName).Distinct().OrderBy(n => n), Saved().OrderBy(n => n));

		GameView.Instance = null;
		LevelManager.Instance = null;
		Object.DestroyImmediate(go);
		// Resets slot 0 again with false as the second argument before the data directory variable
		// is restored.
		PlayerProgress.SetSlot(0, false);
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", before);
	}
}
