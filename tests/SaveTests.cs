/*
 * Tests how player progress is kept per save slot: choosing a slot, starting a new game,
 * continuing, deleting, migrating old saves, and saving mid-level. The scripted tests first
 * prepare a data folder with Saved, which lets the game's own PlayerProgress write the slot, then
 * run the menu against that folder. The in-process tests call PlayerProgress and LevelProgress
 * inside InDataDir. InDataDir points GAME_DATA_DIR at the folder and puts slot 0 back afterwards,
 * so the static current slot does not carry into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evdarel;
using UnityEngine;
using Utils.Helpers;
using Xunit;

public class SaveTests
{
	// ---- jobs, through the start program

	[Fact]
	public void TheSlotsShowWhichHoldASaveAndChoosingOneLoadsItForTheMenu()
	{
		// Slot 1 holds a save at level 2; slots 0 and 2 stay empty.
		string dir = Saved(1, () => PlayerProgress.SaveLevelReached(2));
		string output = StartProgram.FromMenu("click SaveSlotsButton; texts; click SaveSlot1; texts; click SaveSlotsButton; click SaveSlot2; texts; click LevelSelectButton; texts", dir);
		StartProgram.InOrder(output, "state: SAVESLOTS", "SaveSlot0Empty", "SaveSlot1Saved", "SaveSlot2Empty", "state: MAINMENU_SCREEN", "ContinueButtonLabel: Continue");
		Assert.DoesNotContain("SaveSlot1Empty", output);
		// An empty slot chosen after a saved one shows an empty game.
		string empty = output.Substring(output.LastIndexOf("state: SAVESLOTS"));
		// After the switch to empty slot 2, level 2 shows as locked even though slot 1 reached it.
		StartProgram.InOrder(empty, "NewGameButtonLabel: New Game", "state: LEVEL_SELECT_SCREEN", "Level_2Locked: Locked");
		Assert.DoesNotContain("ContinueButtonLabel", empty);
	}

	[Fact]
	public void ANewGameAsksThenStartsLoadingLevel1()
	{
		string output = StartProgram.FromMenu("texts; click NewGameButton; click NewGameYesButton; wait 1");
		StartProgram.InOrder(output, "NewGameButtonLabel: New Game", "state: NEWGAME_CONFIRM", "state: LOADING", "scene requested: 1");
		Assert.DoesNotContain("ContinueButtonLabel", output);
	}

	[Fact]
	public void ContinueLoadsTheLevelLastVisited()
	{
		// LastVisitedLevel is set before SaveLevelReached writes, so Continue requests scene 3.
		string dir = Saved(0, () => { PlayerProgress.CurrentProgress.LastVisitedLevel = 3; PlayerProgress.SaveLevelReached(3); });
		string output = StartProgram.FromMenu("texts; click ContinueButton; wait 1", dir);
		StartProgram.InOrder(output, "ContinueButtonLabel: Continue", "state: LOADING", "scene requested: 3");
		Assert.DoesNotContain("NewGameButtonLabel", output);
	}

	[Fact]
	public void DeletingAsksRemovesTheSavesAndTheSlotIsEmptyAfterARestart()
	{
		string dir = Saved(0, () => PlayerProgress.SaveLevelReached(2));
		// The delete is confirmed with the same NewGameYesButton used for a new game and goes on
		// to LOADING; afterwards the slot 0 file must be gone.
		StartProgram.InOrder(StartProgram.FromMenu("click DeleteSaveButton; click NewGameYesButton", dir), "state: NEWGAME_CONFIRM", "state: LOADING");
		Assert.False(File.Exists(Path.Combine(dir, "SaveGameReformatZ_0.sg")));

		// A fresh run on the folder must read slot 0 as empty.
		string output = StartProgram.FromMenu("texts; click SaveSlotsButton; texts", dir);
		StartProgram.InOrder(output, "NewGameButtonLabel: New Game", "state: SAVESLOTS", "SaveSlot0Empty");
		Assert.DoesNotContain("ContinueButtonLabel", output);
	}

	[Fact]
	public void ProgressIsKeptAcrossRestartsAndEachSlotKeepsItsOwn()
	{
		AbilityModel hack = Host.Asset<AbilityModel>("Hack", a => a.AbilityName = "HACK");
		string dir = Saved(1, () =>
		{
			PlayerProgress.SaveAbility(hack);
			PlayerProgress.UpdateNodePercentage(2, 0.5f);
			PlayerProgress.UpdateDetectedCount(2, 4);
			PlayerProgress.SaveLevelReached(3);
		});
		// Passing dir writes slot 2 into slot 1's folder, so both save files sit side by side.
		Saved(2, () => { PlayerProgress.CurrentProgress.FinishedGame = true; PlayerProgress.CurrentProgress.LastVisitedLevel = 6; PlayerProgress.SaveLevelReached(6); }, dir);

		InDataDir(dir, () =>
		{
			PlayerProgress.SetSlot(1);
			Assert.True(PlayerProgress.HasAbility(hack));
			Assert.Equal(3, PlayerProgress.CurrentProgress.Level);
			// LevelInfo is zero-based, so the figures for level 2 are at index 1.
			Assert.Equal(0.5f, PlayerProgress.CurrentProgress.LevelInfo[1].NodePercentage);
			Assert.Equal(4, PlayerProgress.CurrentProgress.LevelInfo[1].DetectedCount);
			PlayerProgress.SetSlot(2);
			Assert.False(PlayerProgress.HasAbility(hack));
			Assert.True(PlayerProgress.CurrentProgress.FinishedGame);
		});

		// A finished game offers a new game; the other slot still has its level to continue.
		string[] menus = StartProgram.FromMenu("click SaveSlotsButton; click SaveSlot2; texts; click SaveSlotsButton; click SaveSlot1; texts", dir).Split("state: SAVESLOTS");
		// Splitting on the SAVESLOTS line leaves menus[1] for slot 2 and menus[2] for slot 1.
		Assert.Contains("NewGameButtonLabel", menus[1]);
		Assert.DoesNotContain("ContinueButtonLabel", menus[1]);
		Assert.Contains("ContinueButtonLabel", menus[2]);
		Assert.DoesNotContain("NewGameButtonLabel", menus[2]);
	}

	[Fact]
	public void AnOldSaveIsMigratedOnLoadWithItsLevelKept()
	{
		string dir = StartProgram.NewDataDir();
		// A version 1 save holding level 4. Loading it must apply Migration1 only and keep level 4
		// for Continue.
		var old = new PlayerProgressData(1) { HasPlayed = true, Level = 4, LastVisitedLevel = 4 };
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), old);
		string output = StartProgram.FromMenu("click ContinueButton; wait 1", dir);
		StartProgram.InOrder(output, "Applied Migration1", "state: LOADING", "scene requested: 4");
		Assert.DoesNotContain("Migration2", output);
	}

	// ---- the rules under them

	[Fact]
	public void SavesArePerSlotAndTheLevelReachedOnlyRises()
	{
		InDataDir(StartProgram.NewDataDir(), () =>
		{
			PlayerProgress.SetSlot(1);
			Assert.False(PlayerProgress.CurrentProgress.HasPlayed);
			// Saving level 2 after level 3 leaves 3, and the second SetSlot(1) reads the value
			// back from disk.
			PlayerProgress.SaveLevelReached(3);
			PlayerProgress.SaveLevelReached(2);
			Assert.True(PlayerProgress.HasSaveGame(1));
			Assert.False(PlayerProgress.HasSaveGame(0));
			Assert.Equal(1, PlayerProgress.CurrentSlot);
			PlayerProgress.SetSlot(1);
			Assert.Equal(3, PlayerProgress.CurrentProgress.Level);
			Assert.True(PlayerProgress.CurrentProgress.HasPlayed);
		});
	}

	[Fact]
	public void AnAbilityIsSavedOnceAndRemovingItTakesItAway()
	{
		AbilityModel hack = Host.Asset<AbilityModel>("Hack", a => a.AbilityName = "HACK");
		// The level lists hack and appears five times in the level list below, so UnlockEverything
		// meets the ability five times; one RemoveAbility afterwards must still take it away.
		var level = Host.Asset<LevelModel>("Level", l => l.AbilitiesInThisLevel.Add(hack));
		InDataDir(StartProgram.NewDataDir(), () =>
		{
			PlayerProgress.SetSlot(0);
			PlayerProgress.SaveAbility(hack);
			PlayerProgress.SaveAbility(hack);
			Assert.Equal(new[] { "HACK" }, PlayerProgress.CurrentProgress.Abilities);
			PlayerProgress.RemoveAbility(hack);
			Assert.False(PlayerProgress.HasAbility(hack));

			// The cheat that unlocks everything collects each level's abilities.
			var go = new GameObject("Unlock test");
			go.SetActive(false);
			// Both singletons are static. They are set on an inactive object and cleared before
			// the object is destroyed.
			GameView.Instance = go.AddComponent<GameView>();
			LevelManager.Instance = go.AddComponent<LevelManager>();
			LevelManager.Instance.levels = new List<LevelModel> { level, level, level, level, level };
			PlayerProgress.UnlockEverything();
			PlayerProgress.RemoveAbility(hack);
			GameView.Instance = null;
			LevelManager.Instance = null;
			UnityEngine.Object.DestroyImmediate(go);
			Assert.False(PlayerProgress.HasAbility(hack));
		});
	}

	[Fact]
	public void OldSavesMigrateOneVersionAtATimeToTheCurrentOne()
	{
		string dir = StartProgram.NewDataDir();
		// A version 1 save that must be migrated to the current version with its level and
		// abilities kept.
		var old = new PlayerProgressData(1) { Level = 4, LastVisitedLevel = 4 };
		old.Abilities.Add("HACK");
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), old);
		InDataDir(dir, () =>
		{
			PlayerProgress.SetSlot(0);
			Assert.Equal(PlayerProgress.CurrentSaveGameVersion, PlayerProgress.CurrentProgress.SaveGameVersion);
			Assert.Equal(4, PlayerProgress.CurrentProgress.LastVisitedLevel);
			Assert.Equal(new[] { "HACK" }, PlayerProgress.CurrentProgress.Abilities);

			// With one version more, Migration1 and then Migration2 run.
			PlayerProgress.CurrentSaveGameVersion = 3;
			// CurrentSaveGameVersion is static, so the finally puts 2 back even if loading throws.
			// After this load, LastVisitedLevel reads 1.
			try { PlayerProgress.SetSlot(0); }
			finally { PlayerProgress.CurrentSaveGameVersion = 2; }
			Assert.Equal(3, PlayerProgress.CurrentProgress.SaveGameVersion);
			Assert.Equal(1, PlayerProgress.CurrentProgress.LastVisitedLevel);
		});
	}

	[Fact]
	public void MidLevelSavesFollowTheChosenSlot()
	{
		Host.RegisterScene(5, "SaveTestLevel", null);
		Host.LoadFirstScene(5);
		string dir = StartProgram.NewDataDir();
		InDataDir(dir, () =>
		{
			// Level progress files are named by level and slot, here levelProgress_5_1.sg, so slot
			// 2 sees no checkpoint and slot 1 gets Node7 back.
			PlayerProgress.SetSlot(1, false);
			LevelProgress.Load(5).SetLastCheckPoint("Node7");
			// Host.Run(1f) advances one second, so LevelTime has time to record.
			Host.Run(1f);
			LevelProgress.Save();
			LevelProgress.Save();
			PlayerProgress.SetSlot(2, false);
			Assert.Equal("", LevelProgress.Load(5).LastCheckPoint);
			PlayerProgress.SetSlot(1, false);
			Assert.Equal("Node7", LevelProgress.Load(5).LastCheckPoint);
			// Saved twice in one load, the time since it counts once.
			Assert.Equal(Time.timeSinceLevelLoad, LevelProgress.CurrentProgress.LevelTime, 3);
		});
		Assert.True(File.Exists(Path.Combine(dir, "levelProgress_5_1.sg")));
	}

	// ---- helpers

	/// <summary>Runs the body with the game's data folder pointed at dir, then slot 0 again.</summary>
	static void InDataDir(string dir, Action body)
	{
		string before = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		// Slot 0 is restored even when body throws, so a failing test leaves no other slot
		// current.
		try { body(); }
		finally
		{
			PlayerProgress.SetSlot(0, false);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", before);
		}
	}

	/// <summary>A data folder with a save that the game's own PlayerProgress writes into the slot.</summary>
	static string Saved(int slot, Action play, string dir = null)
	{
		// When dir is given, the slot is written into an existing folder alongside its other
		// saves.
		dir = dir ?? StartProgram.NewDataDir();
		InDataDir(dir, () => { PlayerProgress.SetSlot(slot); play(); });
		return dir;
	}
}
