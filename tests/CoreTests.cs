/*
 * Checks shared helpers in-process, one test each: the binary save round trip and its null results
 * for a missing or unreadable file, Pausable freezing and restoring an Animator and a Rigidbody,
 * the Arabic text fixer, and Lang's CSV table with its fallback to the key.
 */
using System.IO;
using UnityEngine;
using Utils.Behaviours;
using Utils.Helpers;
using Xunit;

public class CoreTests
{
	[Fact]
	public void ASaveWrittenWithBinaryFileHelperReadsBackWithItsPrivateFields()
	{
		string path = Path.Combine(StartProgram.NewDataDir(), "save.sg");
		// The constructor argument becomes SaveGameVersion, read back as 1 below.
		var data = new PlayerProgressData(1) { Level = 4, FinishedGame = true };
		data.Abilities.Add("HACK");
		data.LevelInfo[2].FoundSecretTexts.Add(7);
		BinaryFileHelper.WriteToFile(path, data);

		var read = (PlayerProgressData)BinaryFileHelper.ReadFromFile(path);
		Assert.Equal(1, read.SaveGameVersion);
		Assert.Equal(4, read.Level);
		Assert.True(read.FinishedGame);
		Assert.Equal(new[] { "HACK" }, read.Abilities);
		Assert.Equal(new[] { 7 }, read.LevelInfo[2].FoundSecretTexts);
		// The LevelInfo array keeps its length through the round trip, not only the entry that was
		// changed.
		Assert.Equal(data.LevelInfo.Length, read.LevelInfo.Length);
	}

	[Fact]
	public void AMissingOrUnreadableSaveReadsAsNull()
	{
		string dir = StartProgram.NewDataDir();
		// A path with no file must give null rather than throw.
		Assert.Null(BinaryFileHelper.ReadFromFile(Path.Combine(dir, "none.sg")));
		// A text file that is not a serialized save must also read as null.
		File.WriteAllText(Path.Combine(dir, "bad.sg"), "not a save");
		Assert.Null(BinaryFileHelper.ReadFromFile(Path.Combine(dir, "bad.sg")));
	}

	[Fact]
	public void PausableFreezesTheChosenComponentsAndRestoresThem()
	{
		Host.RegisterScene(40, "TestEmpty", null);
		Host.LoadFirstScene(40);
		var go = new GameObject("Pausable test");
		var animator = go.AddComponent<Animator>();
		animator.speed = 2f;
		var body = go.AddComponent<Rigidbody>();
		body.velocity = Vector3.up;
		var pausable = go.AddComponent<Pausable>();
		// Only the Animator and Rigidbody are frozen here, so the assertions check just those two.
		pausable.PauseMonoBehaviours = false;

		Pausable.PauseAll();
		Assert.True(pausable.IsPaused);
		// Pausing sets the speed to 0, zeroes the velocity and makes the body kinematic.
		Assert.Equal(0f, animator.speed);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.True(body.isKinematic);

		Pausable.ResumeAll();
		Assert.False(pausable.IsPaused);
		// Resuming must bring back the values from before the pause: speed 2 and velocity up.
		Assert.Equal(2f, animator.speed);
		Assert.Equal(Vector3.up, body.velocity);
		Assert.False(body.isKinematic);
		Object.DestroyImmediate(go);
	}

	[Fact]
	public void ArabicTextIsShapedAndOrderedRightToLeftAroundLatinWords()
	{
		// "book Unity 3D new 2024": joined letter forms, words right to left, Latin kept left to right, Hindu digits
		Assert.Equal("\u0662\u0660\u0662\u0664 \uFEAA\uFEF3\uFEAA\uFE9F Unity \u0663D \uFE8F\uFE8E\uFE98\uFEDB", ArabicSupport.ArabicFixer.Fix("كتاب Unity 3D جديد 2024"));
	}

	[Fact]
	public void LangReadsItsTableWithQuotedCellsAndFallsBackToTheKey()
	{
		var go = new GameObject("Lang test");
		go.SetActive(false);
		var lang = go.AddComponent<Lang>();
		lang.Languages = new[] { SystemLanguage.English, SystemLanguage.German };
		// The header gives Key, Character, then one column per language in Languages order. Inside
		// quotes, a doubled quote stands for one quote, and a comma or newline is part of the
		// cell. The EMPTY row has no text in either language.
		lang.CSV = new TextAsset("Key,Character,English,German\nGREETING,Alice,\"Hello, \"\"friend\"\"\",\"Hallo,\nFreund\"\nEMPTY,,,\n");
		lang.Initalize();
		Assert.Equal("Hello, \"friend\"", lang.GetText(SystemLanguage.English, "GREETING"));
		Assert.Equal("Hallo,\nFreund", lang.GetText(SystemLanguage.German, "GREETING"));
		// An empty cell falls back to the key, just as a key with no row does.
		Assert.Equal("EMPTY", lang.GetText(SystemLanguage.English, "EMPTY"));
		Assert.Equal("MISSING", lang.GetText(SystemLanguage.English, "MISSING"));
		Object.DestroyImmediate(go);
	}
}
