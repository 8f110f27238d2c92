/*
 * Tests the end of the game. Scripted program runs cover the level 6 end terminal and outro, the
 * billboard, the data-centre sequence and the game-won screen. An in-process test covers the menu
 * and billboard rules for a finished game. Each scripted test enters level 6 through
 * LevelTests.IntoLevel with a dev-mode data folder and matches the printed output in order. The
 * end-terminal test also reads the saved progress file back.
 */
using System.Collections.Generic;
using System.IO;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;
using Xunit;

public class OutroTests
{
	// ---- jobs, through the start program

	[Fact]
	public void TheEndTerminalSavesTheFinishedGameAndShowsTheOutroWithItsStoryCameraAndObjects()
	{
		string dir = LevelTests.DevModeDir();
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(6) + "swipe up; wait 1; state", dir);
		StartProgram.InOrder(output, "SAVED GAME!", "state: LEVEL_OUTRO_SCREEN", "end story: Story_End", "node: Node_Terminal", "enabled: EndLights",
			"state: STORY_SCREEN, scene: 06_Level, node: Node_Terminal, camera: VCam_Game at (0.0, 10.0, 14.0)");
		// Slot 0's progress file must record the finished game at level 6. LevelInfo is
		// zero-based, so index 5 holds level 6's time, and no mid-level save for level 6 may
		// remain.
		var save = (PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"));
		Assert.True(save.FinishedGame);
		Assert.Equal(6, save.Level);
		Assert.True(save.LevelInfo[5].LevelTime > 5f);
		Assert.False(File.Exists(Path.Combine(dir, "levelProgress_6_0.sg")));
	}

	[Fact]
	public void TheOutroRevealsTheBillboardAndEndsAtTheCreditsAfterWhichTheGameStaysFinished()
	{
		string dir = LevelTests.DevModeDir();
		// The 9 s wait lets the outro run through to the credits before the menu button is
		// clicked.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(6) + "swipe left; wait 1.5; swipe left; wait 9; texts; click EndCreditsMenuButton; wait 3; texts", dir);
		StartProgram.InOrder(output, "state: LEVEL_OUTRO_SCREEN", "node: Node_Outro", "camera: VCam_End", "state: ENDCREDITS_SCREEN",
			"BillboardText: The network is watching you.", "EndCreditsTitle: The End", "state: MAINMENU_SCREEN", "NewGameButtonLabel: New Game");
		// Neither menu shows a Continue label, because a finished game offers New Game.
		Assert.DoesNotContain("ContinueButtonLabel", output);

		// A new run on the same folder still shows New Game and the revealed billboard text, so
		// the finished state was read back from disk.
		string restarted = StartProgram.FromMenu("texts; " + LevelTests.IntoLevel(6) + "texts", dir);
		StartProgram.InOrder(restarted, "NewGameButtonLabel: New Game", "scene loaded: 06_Level", "BillboardText: The network is watching you.");
		Assert.DoesNotContain("ContinueButtonLabel", restarted);
	}

	[Fact]
	public void TheBillboardShowsItsTextAndPlaysItsNearAnimationWhileThePlayerIsClose()
	{
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(6) + "texts; swipe left; wait 1.5; swipe right; wait 1.5", LevelTests.DevModeDir());
		StartProgram.InOrder(output, "BillboardText: Trust the network. It keeps you safe.", "billboard animation: Near", "node: Node_Billboard",
			"billboard animation: Idle", "node: Node_Start");
	}

	[Fact]
	public void TheDataCentrePulsesOnItsCameraThenExplodesAndItsShutDownCameraTakesOver()
	{
		// Node_Pulse first shows VCam_Game at (0, 8, -16). After the explosion, the camera seen at
		// Node_Explode has moved to (6, 14, -10).
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(6) + "swipe down; wait 1.5; state; wait 1; swipe down; wait 1; state; wait 2; state", LevelTests.DevModeDir());
		StartProgram.InOrder(output, "Pulse", "node: Node_Pulse", "data centre lights: pulse", "node: Node_Pulse, camera: VCam_Game at (0.0, 8.0, -16.0)",
			"data centre lights: off", "Explode", "node: Node_Explode", "data centre: sparks", "camera: VCam_Game at (0.0, 8.0, -16.0)",
			"node: Node_Explode, camera: VCam_Game at (6.0, 14.0, -10.0)");
	}

	[Fact]
	public void TheGameWonNodeShowsTheGameWonScreen()
	{
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(6) + "swipe right; wait 1.5; swipe down; wait 1.5; texts", LevelTests.DevModeDir());
		StartProgram.InOrder(output, "node: Node_Path", "state: GAMEWON_SCREEN", "GameWonTitle: You won", "GameWonMenuButtonLabel: Main Menu");
	}

	// ---- the rules under them

	[Fact]
	public void AFinishedGameOffersANewGameUnlessLeftBeforeTheLastLevelAndShowsBillboardsRevealed()
	{
		// Lang is built inactive with English and German and a two-key CSV, so NORMAL and REVEALED
		// resolve to the English words the cases expect.
		var langObject = new GameObject("Lang");
		langObject.SetActive(false);
		Lang.Instance = langObject.AddComponent<Lang>();
		Lang.Instance.Languages = new[] { SystemLanguage.English, SystemLanguage.German };
		Lang.Instance.CSV = new TextAsset("Key,Character,English,German\nNORMAL,,Obey,Gehorche\nREVEALED,,Wake up,Wach auf\n");
		Lang.Instance.Initalize();
		Button newGame = null, cont = null;
		Text billboard = null;
		// The builder assigns the locals, and the assertions read them after each LoadFirstScene,
		// so each case checks the buttons and billboard of its own load.
		Host.RegisterScene(130, "TestFinished", () =>
		{
			newGame = new GameObject("NewGame").AddComponent<Button>();
			cont = new GameObject("Continue").AddComponent<Button>();
			var checker = new GameObject("Menu").AddComponent<NewGameLoadChecker>();
			checker.NewGameMyButton = newGame;
			checker.ContinueButton = cont;
			checker.SecretsButton = new GameObject("Secrets").AddComponent<Button>();
			billboard = new GameObject("BillboardText").AddComponent<Text>();
			var ad = new GameObject("Billboard").AddComponent<AdController>();
			ad.TextContent = billboard;
			ad.Animators = new List<Animator>();
			ad.NormalKey = "NORMAL";
			ad.RevealedKey = "REVEALED";
		});
		// First case: an unfinished game at level 6 keeps Continue and the normal text. Second: a
		// game finished at level 6 offers New Game. Third: a game finished but left in level 3
		// still offers Continue. Once the game is finished, the billboard shows the revealed text
		// in either case.
		foreach (var (finished, lastLevel, offersNewGame, text) in new[] { (false, 6, false, "Obey"), (true, 6, true, "Wake up"), (true, 3, false, "Wake up") })
		{
			PlayerProgress.CurrentProgress = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true, FinishedGame = finished, LastVisitedLevel = lastLevel };
			Host.LoadFirstScene(130);
			Host.Frame();
			Assert.Equal(new[] { offersNewGame, !offersNewGame }, new[] { newGame.gameObject.activeSelf, cont.gameObject.activeSelf });
			Assert.Equal(text, billboard.text);
		}
		// Lang.Instance is static, so it is cleared for the tests that follow.
		Object.DestroyImmediate(langObject);
		Lang.Instance = null;
	}
}
