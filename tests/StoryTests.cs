/*
 * Plays level 1's story, dialogue, hint, journal, swipe-tutorial and secret features through the
 * start program with command scripts, checking the output lines in order. Smaller rules are then
 * tested in process by building game objects and calling the components directly. Data folders can
 * be prepared ahead with a save, a prefs file beside the folder and a journal file. A folder
 * passed to several runs in one test carries the save and journal across restarts. Otherwise each
 * run gets a fresh folder, and the static constructor gives in-process code a throwaway folder of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;
using Xunit;

public class StoryTests
{
	/// <summary>
	/// Only this process's environment changes. Child runs still get their folder from
	/// StartProgram.Run, which sets the variable explicitly.
	/// </summary>
	static StoryTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>Up the story branch from Node_Start: 3 swipes reach the gate, 4 Node_Swipe, 5 Node_Story, 6 Node_Dialogue,
	/// 7 Node_Hint, 8 Node_HackHint.</summary>
	static string Up(int nodes) { return string.Concat(Enumerable.Repeat("swipe up; wait 1.2; ", nodes)); }

	/// <summary>From Node_Story past its chain (Next, the first option, closed) and the dialogue node, onto Node_Hint.</summary>
	const string ToHint = "click StoryNextButton; choose 1; wait 0.3; click StoryCloseButton; wait 0.3; swipe up; wait 1.2; click DialogueNextButton; swipe up; wait 1.5; ";

	/// <summary>A data folder with a save written before the run, and the settings given as prefs lines.</summary>
	static string DirWith(PlayerProgressData save, string prefs = "")
	{
		string dir = StartProgram.NewDataDir();
		// Written with the same helper the secret test later uses to read the save back and check
		// what the game stored.
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), save);
		// The prefs file sits beside the folder, not inside it. For example, /tmp/game-test-ab12/
		// loses its trailing separator and becomes /tmp/game-test-ab12.prefs. The tests write
		// "i\tLangSettings\t1\n" here to get the German texts.
		File.WriteAllText(Path.TrimEndingDirectorySeparator(dir) + ".prefs", prefs);
		return dir;
	}

	/// <summary>A save of a player who owns HACK and has seen the given hints of level 1.</summary>
	static PlayerProgressData HackSave(params string[] seenHints)
	{
		// A fresh save at the current version, so nothing in it predates the run.
		var save = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true };
		save.Abilities.Add("ABILITY_HACK");
		// LevelInfo[0] is level 1. Hint keys listed here, such as HINT_SWIPE, count as already
		// seen.
		save.LevelInfo[0].SeenTutorialHints.AddRange(seenHints);
		return save;
	}

	/// <summary>
	/// Split yields one more piece than there are non-overlapping matches. "a x b x" split on "x"
	/// gives 3 pieces, so 2 matches.
	/// </summary>
	static int Count(string output, string part) { return output.Split(part).Length - 1; }

	[Fact]
	public void AStoryIsTypedOutVoicedMovesOnAfterItsTimeOffersItsOptionsAndHasAnAlternateForAbilityOwners()
	{
		// The fifth swipe is spelled out with a 1.1 s wait so the first texts catches the line
		// still being typed ("The \n"). One second later it is whole. After 3 s more the story
		// still shows; 2 s later the choice screen has taken over.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(4) + "swipe up; wait 1.1; texts; wait 1; texts; wait 3; state; wait 2; state; wait 1; texts; choose 1; wait 0.5; texts; wait 5; state");
		StartProgram.InOrder(output, "state: STORY_SCREEN", "node: Node_Story", "voice: Voice_Story_Gate_1 (6 s)", "story portrait: Portrait_MENTOR",
			"StoryText: The \n", "StoryText: The gate is open. Go on.", "state: STORY_SCREEN, scene: 01_Level", "state: STORY_SCREEN_CHOICE", "voice: Voice_Story_Gate_2 (2 s)",
			"story portrait: Portrait_COMPANY", "state: STORY_SCREEN_CHOICE, scene: 01_Level", "StoryText: Stop. Who sent you?", "StoryOptionLabel: Listen", "StoryOptionLabel: Ask the guard",
			"state: STORY_SCREEN", "voice: Voice_Story_Gate_Answer (3 s)", "StoryText: Say no", "state: GAME_SCREEN", "state: GAME_SCREEN, scene: 01_Level, node: Node_Story");
		// The final check starts at the answer's voice line, so no option label may be printed
		// once an option has been chosen.
		Assert.DoesNotContain("StoryOptionLabel: Leave", output);
		Assert.DoesNotContain("StoryOptionLabel", output.Substring(output.IndexOf("voice: Voice_Story_Gate_Answer")));

		// The save owns ABILITY_HACK and the prefs select language 1. The same node then plays the
		// alternate story in German instead of the first voice.
		string german = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(5) + "wait 2; texts", DirWith(HackSave(), "i\tLangSettings\t1\n"));
		StartProgram.InOrder(german, "Has Ability. Showing alternate Story.", "node: Node_Story", "voice: Voice_Story_Gate_Alt (3 s)", "StoryText: Jetzt kannst du das Tor hacken.");
		Assert.DoesNotContain("Voice_Story_Gate_1", german);
	}

	[Fact]
	public void ADialogueInAStoryShowsItsTextAndImageAndNextMovesOn()
	{
		// Choosing option 2 on the story's choice screen opens the guard dialogue. Its two pages
		// are stepped with DialogueNextButton before moving on to Node_Dialogue.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(5) + "click StoryNextButton; choose 2; wait 0.5; texts; click DialogueNextButton; wait 0.5; texts; "
			+ "click DialogueNextButton; state; swipe up; wait 1.2; texts; click DialogueNextButton; state");
		StartProgram.InOrder(output, "state: STORY_SCREEN_CHOICE", "state: DIALOGUE_SCREEN", "voice: Voice_DIALOGUE_GUARD_1 (2 s)", "dialogue image: Image_DIALOGUE_GUARD_1",
			"DialogueText: Papers, please.", "DialogueNextLabel: Next", "dialogue image: Image_DIALOGUE_GUARD_2", "DialogueText: Fine. Move along.", "state: GAME_SCREEN",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_Story", "state: DIALOGUE_SCREEN", "node: Node_Dialogue", "dialogue image: Image_DIALOGUE_RADIO",
			"DialogueText: The radio crackles: stay low.", "state: GAME_SCREEN", "state: GAME_SCREEN, scene: 01_Level, node: Node_Dialogue");
		// The story's voice, paused by the choice screen, was stopped and does not come back with the dialogue.
		Assert.Equal(1, Count(output, "voice: Voice_Story_Gate_1"));
	}

	[Fact]
	public void TheJournalListsStoriesHintsAndTheLogPerSlotKeepsThemAfterARestartAndIsClearedWithTheSave()
	{
		// One folder for four runs: the first fills the slot-0 journal, a restart reads it back,
		// slot 1 starts its own, and deleting the save clears slot 0's.
		string dir = StartProgram.NewDataDir();
		const string journal = "click PauseButton; click JournalTab_Stories; texts; click JournalTab_Hints; texts; ";
		// Walks to Node_Hint, steps through both hints and closes, then reads the Stories and
		// Hints tabs and opens the Log entry.
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(4) + "wait 2; swipe up; wait 1.2; " + ToHint
			+ "click NextHintButton; wait 0.5; click NextHintButton; wait 0.5; click StoryCloseButton; " + journal + "click JournalTab_Log; texts; click LogEntry(Clone); wait 1", dir);
		StartProgram.InOrder(first, "state: PAUSE_SCREEN", "JournalTab_StoriesLabel: Stories", "JournalEntry(Clone): They told me the yard was empty. It never is.",
			"JournalEntry(Clone): The gate is open. Go on.", "JournalEntry(Clone): Stop. Who sent you?", "JournalEntry(Clone): Say nothing. Keep walking.",
			"JournalEntry(Clone): I wrote it down before I forgot.", "JournalEntry(Clone): Swipe to move from node to node.", "LogTitle: Someone is listening.",
			"journal entry opens: Someone is listening.");
		// The journal is stored per slot; slot 0's file is Log_0.bin.
		Assert.True(File.Exists(Path.Combine(dir, "Log_0.bin")));

		string restarted = StartProgram.FromMenu(LevelTests.IntoLevel(1) + journal, dir);
		StartProgram.InOrder(restarted, "state: PAUSE_SCREEN", "JournalEntry(Clone): The gate is open. Go on.", "JournalEntry(Clone): I wrote it down before I forgot.",
			"JournalEntry(Clone): Swipe to move from node to node.");

		// Slot 1 has no journal of its own yet, so it lists only the entry made on entering the
		// level.
		string otherSlot = StartProgram.FromMenu("click SaveSlotsButton; click SaveSlot1; " + LevelTests.IntoLevel(1) + journal, dir);
		StartProgram.InOrder(otherSlot, "state: PAUSE_SCREEN", "JournalEntry(Clone): They told me the yard was empty. It never is.");
		Assert.DoesNotContain("The gate is open", otherSlot);

		// After deleting and confirming, Continue starts the level again. The 5.5 s wait covers
		// the load before the pause screen is opened.
		string deleted = StartProgram.FromMenu("click DeleteSaveButton; click NewGameYesButton; wait 1; click LoadContinueButton; wait 5.5; " + journal, dir);
		StartProgram.InOrder(deleted, "state: PAUSE_SCREEN", "JournalEntry(Clone): They told me the yard was empty. It never is.");
		Assert.DoesNotContain("The gate is open", deleted);
	}

	[Fact]
	public void AHintNodeShowsItsPackOnceWithNextHintAndWaitsForItsAbility()
	{
		// Two NextHintButton clicks come back to back, yet the texts after them show only the
		// second hint of the pack.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(5) + ToHint + "texts; click NextHintButton; click NextHintButton; wait 0.5; texts; click NextHintButton; wait 0.5; state; "
			+ "click StoryCloseButton; swipe up; wait 1.5; state");
		// A click while the hint fades in is not taken.
		StartProgram.InOrder(output, "state: TUTORIAL_SCREEN", "node: Node_Hint", "HintText: Swipe to move from node to node.", "HintText: Your journal is on the pause screen.",
			"state: GAME_SCREEN", "node: Node_HackHint", "state: GAME_SCREEN, scene: 01_Level, node: Node_HackHint");
		// This fresh save lacks ABILITY_HACK, so Node_HackHint goes straight to the game screen
		// and its hint text never appears.
		Assert.DoesNotContain("Hack a sentinel", output);
	}

	[Fact]
	public void TheSwipeTutorialsHandShowsTheSwipeUpOnceAndNotAfterARestart()
	{
		string dir = StartProgram.NewDataDir();
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(4) + "wait 6; swipe down; wait 1.2; swipe up; wait 6", dir);
		// The lift point lies 296.7 px above the press point (836.7 − 540.0).
		StartProgram.InOrder(first, "node: Node_Swipe", "swipe hand: presses at (960.0, 540.0)", "swipe hand: lifts at (960.0, 836.7)",
			"swipe hand: presses at (960.0, 540.0)", "swipe hand: lifts at (960.0, 836.7)", "node: Node_StoryGate", "node: Node_Swipe");
		// Both demonstrations fall in the first 6 s at Node_Swipe. Leaving down to Node_StoryGate
		// and coming back adds no third.
		Assert.Equal(2, Count(first, "swipe hand: presses"));

		// Same folder, new process: the tutorial counts as done, and the hand never appears.
		string again = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(4) + "wait 6", dir);
		StartProgram.InOrder(again, "node: Node_Swipe");
		Assert.DoesNotContain("swipe hand", again);
	}

	/// <summary>The pause screen's journal entry of the level's secret, opening the secret screen.</summary>
	const string OpenSecret = "click PauseButton; click JournalTab_Secrets; texts; click JournalSecret(Clone); wait 0.2; texts; ";

	/// <summary>A data folder with the level reached and the words of its secret found, as collecting them leaves the save and the journal.</summary>
	static string SecretDir(int level, params int[] words)
	{
		// Level n maps to LevelInfo[n - 1] but to the journal's Data[n], which is indexed by build
		// index. For level 1 these are LevelInfo[0] and Data[1].
		PlayerProgressData save = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true, Level = level };
		// The numbers are word indices of the level's secret; SecretDir(1, 0, 1, 2) marks all
		// three words found.
		save.LevelInfo[level - 1].FoundSecretTexts.AddRange(words);
		string dir = DirWith(save);
		var log = new Logs();
		// The entry holds language keys built from the level number, such as SECRET_1_TITLE. The
		// journal's Secrets tab shows it from these keys.
		log.Data[level].SecretTexts.Add(new SecretData { SecretTitle = "SECRET_" + level + "_TITLE", SecretText = "SECRET_" + level + "_TEXT" });
		// Written to slot 0's journal file, which the start program uses unless another slot is
		// picked.
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "Log_0.bin"), log);
		return dir;
	}

	[Fact]
	public void TheSecretScreenShowsTheTextWithBlanksAndSolvedWordsStayUntilAllSetAllSecrets()
	{
		// The three words of level 1's secret found.
		string dir = SecretDir(1, 0, 1, 2);

		// Solved, then the level finished (which saves), a word stays solved after a restart.
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + OpenSecret + "dragto bridge 0; texts; dragto archive 0; texts; click SecretCloseButton; swipe down; wait 1.5; swipe down; wait 3", dir);
		// Dropping bridge on blank 0 misses, so archive is still listed as a blank word. Dropping
		// archive on blank 0 then solves it. Finishing the level after closing saves that.
		StartProgram.InOrder(first, "JournalSecret(Clone): The key to the <color=cyan>_____________</color> lies under", "JournalSecretTitle: A note from the yard",
			"state: SECRET_SCREEN", "SecretWordLabel: archive", "SecretWordLabel: bridge", "SecretWordLabel: tower", "SecretText: The key to the ....... lies under the ...... by the ......",
			"SecretWordLabel: bridge", "SecretBlankWord: archive", "state: GAME_SCREEN", "SAVED GAME!", "node: Node_Finish");
		Assert.DoesNotContain("SecretBlankWord: bridge", first);

		// Blank 0 comes back solved, so archive is no longer offered as a word. Placing bridge and
		// tower completes the secret and requests scene 10.
		string second = StartProgram.FromMenu(LevelTests.IntoLevel(1) + OpenSecret + "dragto bridge 1; dragto tower 2; click SecretCloseButton; wait 1.5; state", dir);
		StartProgram.InOrder(second, "JournalSecret(Clone): The key to the <color=cyan>archive</color> lies under", "state: SECRET_SCREEN", "SecretWordLabel: bridge",
			"SecretBlankWord: archive", "state: GAME_SCREEN", "scene requested: 10", "state: ALLSECRETS");
		Assert.DoesNotContain("SecretWordLabel: archive", second);
		// The save is read back directly to check what the game stored, not just what it showed.
		LevelStats solved = ((PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"))).LevelInfo[0];
		Assert.True(solved.SolvedSecretsShown);
		// Sorted first, because the stored order follows solving order: 0 in the first run, then 1
		// and 2.
		Assert.Equal(new[] { 0, 1, 2 }, solved.SolvedSecretTexts.OrderBy(i => i));

		// Played: the secret pickup south of the ability opens the screen with its word found; the two notes north of the
		// story branch give the others, and solving all three loads the flashback.
		string collected = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "swipe up; wait 1.5; swipe up; wait 1.5; swipe right; wait 1.5; swipe right; wait 1.5; click PickupContinueButton; wait 1; swipe down; wait 1.5; texts; "
			+ "click SecretCloseButton; wait 1; swipe up; wait 1.5; swipe left; wait 1.5; swipe left; wait 1.5; " + Up(3) + ToHint
			+ "click NextHintButton; wait 0.5; click NextHintButton; wait 1; click StoryCloseButton; " + Up(2) + "click SecretCloseButton; wait 1; " + Up(1)
			+ "dragto archive 0; dragto bridge 1; dragto tower 2; click SecretCloseButton; wait 1.5");
		// On the played route the pickup alone yields word 0 (archive). The two notes found later
		// add the others before all three blanks are filled.
		StartProgram.InOrder(collected, "collected: Collectable_Secret_1", "state: SECRET_SCREEN", "SecretWordLabel: archive", "SecretText: The key to the .......",
			"collected: Collectable_Secret_1_Word1", "node: Node_Note1", "collected: Collectable_Secret_1_Word2", "scene requested: 10", "state: ALLSECRETS");
	}

	[Fact]
	public void TheLastLevelsSecretIsSolvedWithoutAnError()
	{
		// Level 6 is the last build index of the seven-entry journal (0-6), so its entry is
		// Data[6]. Its secret has one word.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(6) + OpenSecret + "dragto name 0; click SecretCloseButton; wait 1.5", SecretDir(6, 0));
		StartProgram.InOrder(output, "JournalSecret(Clone): The core remembers every <color=cyan>_____________</color>.", "SecretWordLabel: name", "state: ALLSECRETS");
		// Besides the ordered lines, no output line may report an error.
		Assert.DoesNotContain("error:", output);
	}

	// ---- the rules under them

	[Fact]
	public void NextGoesDownTheChainAtOnceAndAStoryKeptDuringTheHintsIsShownOnceBackInTheGame()
	{
		// StoryTests's first state check follows Next at once, with no wait, and already reports
		// the choice screen.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(5) + "click StoryNextButton; state; choose 1; wait 0.3; click StoryCloseButton; wait 0.3; swipe up; wait 1.2; click DialogueNextButton; swipe up; wait 1.5; "
			+ "click NextHintButton; wait 0.5; state; click NextHintButton; wait 0.5; state; wait 7; state");
		// A story reached while the hint pack is up is held back ("Stash story"). It shows only
		// after the game screen returns.
		StartProgram.InOrder(output, "state: STORY_SCREEN_CHOICE", "state: STORY_SCREEN_CHOICE, scene: 01_Level", "state: TUTORIAL_SCREEN", "Stash story",
			"state: TUTORIAL_SCREEN, scene: 01_Level", "state: GAME_SCREEN", "state: STORY_SCREEN", "voice: Voice_Story_Stash (3 s)", "state: GAME_SCREEN, scene: 01_Level, node: Node_Hint");
		// The held story's voice plays once, though its node was passed during the hints.
		Assert.Equal(1, Count(output, "voice: Voice_Story_Stash"));
	}

	[Fact]
	public void AHintSeenInTheSaveIsNotShownAgainAndAnAbilityHintShowsOnceItIsOwned()
	{
		// The save marks HINT_SWIPE seen and owns HACK. Node_Hint therefore shows no hint pack,
		// while Node_HackHint shows the hack hint.
		string dir = DirWith(HackSave("HINT_SWIPE"));
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Up(5) + "click StoryCloseButton; swipe up; wait 1.2; click DialogueNextButton; swipe up; wait 1.5; state; "
			+ "click StoryCloseButton; swipe up; wait 1.5; texts; click NextHintButton; wait 0.5; state", dir);
		StartProgram.InOrder(output, "node: Node_Hint", "state: STORY_SCREEN, scene: 01_Level, node: Node_Hint", "state: TUTORIAL_SCREEN", "node: Node_HackHint",
			"HintText: Hack a sentinel to pass unseen.", "state: GAME_SCREEN", "state: GAME_SCREEN, scene: 01_Level, node: Node_HackHint");
		Assert.DoesNotContain("Swipe to move", output);

		// The journal keeps the hint, the last entry made, after a restart and shows it in the language chosen then.
		File.WriteAllText(Path.TrimEndingDirectorySeparator(dir) + ".prefs", "i\tLangSettings\t1\n");
		// The prefs file is rewritten between runs, so the restart picks language 1. The journal
		// shows the stored hint in German even though it was recorded in English.
		string journal = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "click PauseButton; click JournalTab_Hints; texts", dir);
		StartProgram.InOrder(journal, "state: PAUSE_SCREEN", "JournalEntry(Clone): Hacke einen Wächter, um ungesehen vorbeizukommen.");
	}

	[Fact]
	public void AHintControllerOfAReloadedSceneHearsNoMoreHints()
	{
		TutorialHintController live = null;
		// Each load of scene 76 creates a new TutorialHintController.
		Host.RegisterScene(76, "TestHints", () => live = new GameObject("TutorialCanvas").AddComponent<TutorialHintController>());
		Host.LoadFirstScene(76);
		Host.LoadFirstScene(76);
		// Among controllers on the static OnHint event, only the one from the second load may
		// remain. The first, left behind with its scene, must not still be listening.
		Assert.Equal(new[] { live }, TutorialHintNodeEffect.OnHint.GetInvocationList().Select(d => d.Target).OfType<TutorialHintController>());
		// Destroyed here so this controller does not outlive the test.
		UnityEngine.Object.DestroyImmediate(live.gameObject);
	}

	[Fact]
	public void TheJournalIsSavedPerSlotLoadedBackWithoutDoublesAndClearedByDeleteLogData()
	{
		// The folder from the static constructor is saved and restored in finally, because later
		// tests in this process rely on it.
		string before = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		string dir = StartProgram.NewDataDir();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		try
		{
			// No file: a journal with an entry per build index 0-6, written at once.
			PlayerProgress.SetSlot(1, false);
			LogController.loadLog();
			// Seven entries whose LevelIndex runs 0 to 6, matching Data[level] indexing by build
			// index.
			Assert.Equal(Enumerable.Range(0, 7), LogController.Log.Data.Select(d => d.LevelIndex));
			LogData level = LogController.Log.Data[1];
			level.Conversations.Add(new ConversationData { Character = StoryView.CharacterImageEnum.MENTOR, Message = "STORY_GATE_1" });
			level.Items.Add(new ItemData { ItemName = "ABILITY_HACK", ItemType = AbilityModel.AbilityTypeEnum.HACK, ItemDescription = "ABILITY_HACK" });
			level.SecretTexts.Add(new SecretData { SecretTitle = "SECRET_1_TITLE", SecretText = "SECRET_1_TEXT" });
			level.Hints.Add(new HintData { Message = "Swipe to move from node to node." });
			LogController.saveLog(LogController.Log);
			// The file name carries the slot number: slot 1 writes Log_1.bin.
			Assert.True(File.Exists(Path.Combine(dir, "Log_1.bin")));

			PlayerProgress.SetSlot(0, false);
			LogController.loadLog();
			// Slot 0 loads its own file, so the conversation added in slot 1 is absent.
			Assert.Empty(LogController.Log.Data[1].Conversations);

			// Back in slot 1 it all loads; an entry counts as there by its key (a story by its text and speaker).
			PlayerProgress.SetSlot(1, false);
			LogController.loadLog();
			level = LogController.Log.Data[1];
			Assert.Contains(new ConversationData { Character = StoryView.CharacterImageEnum.MENTOR, Message = "STORY_GATE_1" }, level.Conversations);
			Assert.DoesNotContain(new ConversationData { Character = StoryView.CharacterImageEnum.PLAYER, Message = "STORY_GATE_1" }, level.Conversations);
			// ItemDescription is left out here, yet the item still matches, so the description is
			// not part of an item's key.
			Assert.Contains(new ItemData { ItemName = "ABILITY_HACK", ItemType = AbilityModel.AbilityTypeEnum.HACK }, level.Items);
			// A secret matches on its title alone; SecretText is left unset.
			Assert.Contains(new SecretData { SecretTitle = "SECRET_1_TITLE" }, level.SecretTexts);
			Assert.Contains(new HintData { Message = "Swipe to move from node to node." }, level.Hints);

			LogController.DeleteLogData();
			LogController.loadLog();
			// Every level's four lists must be empty after deleting and reloading.
			Assert.All(LogController.Log.Data, d => Assert.Empty(d.Conversations.Concat<object>(d.Items).Concat(d.SecretTexts).Concat(d.Hints)));
		}
		finally
		{
			// Put back even when an assert fails, so the next tests see slot 0 and the shared
			// folder.
			PlayerProgress.SetSlot(0, false);
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", before);
		}
	}

	/// <summary>
	/// Sets a private instance field by name. An unknown name makes GetField return null, and
	/// SetValue then throws a NullReferenceException.
	/// </summary>
	static void SetField(object target, string field, object value) { target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value); }

	/// <summary>A blank of the secret screen: its image, and the text it shows once solved at child 0.</summary>
	static SecretDropZone Blank(string word, int index, SecretTextController controller)
	{
		var blank = new GameObject("Blank" + index);
		blank.AddComponent<Image>();
		// Child 0 is the Text that Drop reads back to see whether the blank was solved.
		new GameObject("Word").AddComponent<Text>().transform.SetParent(blank.transform);
		SecretDropZone zone = blank.AddComponent<SecretDropZone>();
		// Each blank knows its controller, the word it wants, and its index in the secret.
		zone.SetMyController(controller);
		zone.SetMyString(word);
		zone.SetMyIndex(index);
		return zone;
	}

	/// <summary>Drops a word button showing the text onto the blank.</summary>
	static string Drop(SecretTextController controller, SecretDropZone zone, string shown)
	{
		var word = new GameObject("SecretWord");
		word.AddComponent<Text>().text = shown;
		// The controller is told which word is being dragged before the drop is checked, as a real
		// drag would leave it.
		controller.SetCurrentlyDragging(word);
		zone.CheckDrop();
		Text text = zone.transform.GetChild(0).GetComponent<Text>();
		// A hidden child counts as an empty blank, so a miss returns "", not the text left in it.
		return text.gameObject.activeSelf ? text.text : "";
	}

	/// <summary>The level at a build index, with its secrets.</summary>
	static LevelModel Level(int buildIndex, params SecretTextModel[] secrets)
	{
		var level = ScriptableObject.CreateInstance<LevelModel>();
		level.UnityScene = new SceneField();
		// SceneField keeps its build index in a private field, set here by reflection.
		SetField(level.UnityScene, "m_BuildIndex", buildIndex);
		level.Secrets = secrets.ToList();
		return level;
	}

	[Fact]
	public void AWordFitsEveryBlankOfTheWordItShowsAMissLeavesTheBlankEmptyAndASolvedBlankTakesNoOther()
	{
		var secret = ScriptableObject.CreateInstance<SecretTextModel>();
		LevelModel level = Level(1, secret);
		// A fresh progress, so the solved indices start empty.
		PlayerProgress.CurrentProgress = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion);
		SecretDropZone first = null, second = null;
		SecretTextController controller = null;
		Host.RegisterScene(64, "TestSecretBlanks", () =>
		{
			LevelManager.Instance = new GameObject("LevelManager").AddComponent<LevelManager>();
			LevelManager.Instance.levels = new List<LevelModel> { level };
			LevelStatisticsManager.Instance = new GameObject("Stats").AddComponent<LevelStatisticsManager>();
			var screen = new GameObject("SecretScreen");
			screen.SetActive(false);
			controller = screen.AddComponent<SecretTextController>();
			first = Blank("the", 0, controller);
			// Both blanks want "the", at word positions 0 and 2 of the same secret.
			second = Blank("the", 2, controller);
		});
		Host.LoadFirstScene(64);
		// Set after loading, because the controller exists only once the scene's setup has run.
		SetField(controller, "currentSTM", secret);

		// "key" fits neither blank, so blank 0 stays empty.
		Assert.Equal("", Drop(controller, first, "key"));
		Assert.Equal("the", Drop(controller, second, "the"));
		// Blank 0 also wants "the", so the same word solves it too.
		Assert.Equal("the", Drop(controller, first, "the"));
		// An already solved blank ignores a later drop and keeps showing "the".
		Assert.Equal("the", Drop(controller, first, "key"));
		// Recorded in solving order, blank 2 before blank 0, and only for the two hits.
		Assert.Equal(new[] { 2, 0 }, PlayerProgress.CurrentProgress.LevelInfo[0].SolvedSecretTexts);
		// Cleared so later tests in this process don't find this scene's managers.
		LevelManager.Instance = null; LevelStatisticsManager.Instance = null;
	}

	[Fact]
	public void AJournalSecretShowsItsBlanksThoughAnEarlierLevelHasNone()
	{
		var secret = ScriptableObject.CreateInstance<SecretTextModel>();
		secret.SecretTitle = "SECRET_2_TITLE";
		secret.SecretText = "The key lies under the bridge";
		secret.SecretWords = new[] { "bridge" };
		PlayerProgress.CurrentProgress = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion);
		var go = new GameObject("Journal");
		go.SetActive(false);
		LevelManager.Instance = go.AddComponent<LevelManager>();
		// Level 1 has no secrets and comes first. Level 2's entry must still get its blank.
		LevelManager.Instance.levels = new List<LevelModel> { Level(1), Level(2, secret) };
		LevelStatisticsManager.Instance = go.AddComponent<LevelStatisticsManager>();
		Lang.Instance = go.AddComponent<Lang>();
		Lang.Instance.Languages = new[] { SystemLanguage.English, SystemLanguage.German };
		// A header row only, so no key has a translation.
		Lang.Instance.CSV = new TextAsset("Key,Character,English,German\n");
		Lang.Instance.Initalize();
		LogController log = go.AddComponent<LogController>();
		log.SecretTextPrefab = new GameObject("JournalSecret", typeof(Text), typeof(Button));
		new GameObject("JournalSecretTitle", typeof(Text)).transform.SetParent(log.SecretTextPrefab.transform);
		Transform holder = new GameObject("Secrets").transform;

		log.AddSingleSecret(secret, holder);
		// The word "bridge" (6 letters) becomes 13 underscores. Longer words such as "archive" (7
		// letters) get the same 13 in the other tests, so the blank does not give away the word's
		// length.
		Assert.Equal("The key lies under the <color=cyan>_____________</color>", holder.GetChild(0).GetComponent<Text>().text);
		foreach (GameObject o in new[] { go, log.SecretTextPrefab, holder.gameObject }) UnityEngine.Object.DestroyImmediate(o);
		// Cleared so later tests in this process don't find these managers.
		LevelManager.Instance = null; LevelStatisticsManager.Instance = null; Lang.Instance = null;
	}

	[Fact]
	public void TheScreenPositionOfTheLastCharacterAfterALineBreakReadsNoVertexPastTheText()
	{
		var go = new GameObject("SecretScreen");
		go.SetActive(false);
		var controller = go.AddComponent<SecretTextController>();
		SetField(controller, "myCanvas", go.AddComponent<Canvas>());
		Text text = go.AddComponent<Text>();
		// Index 3 is "c", the last character, right after the line break at index 2.
		text.text = "ab\nc";
		// For the inactive object the expected position is Vector2.zero, and the call must read no
		// vertex beyond the text's.
		Assert.Equal(Vector2.zero, controller.getScreenPos(3, text));
		UnityEngine.Object.DestroyImmediate(go);
	}
}
