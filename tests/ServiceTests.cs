/*
 * Tests the game's services and utility code: analytics, the Facebook hooks, the expansion-file
 * and version checks, the metrics CSV, Arabic text fixing, and helpers such as Grid, MessageQueue,
 * LimitedQueue and the extension methods. The scripted tests run the game through StartProgram and
 * match its printed output. The others call the code in-process. InDataDir gives them a fresh data
 * folder, and InScene loads an empty test scene before components that need frames are built.
 * Frames then steps Host one frame at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CydaNix.Analytics;
using CydaNix.Util;
using UnityEngine;
using Utils;
using Utils.Data;
using Utils.Effects;
using Utils.Helpers;
using Xunit;

public class ServiceTests
{
	// ---- jobs through the start program

	[Fact]
	public void AnalyticsStartsASessionAtGameStartAndSendsAScreenHitForTheCanvasShown()
	{
		StartProgram.InOrder(StartProgram.FromMenu(""), "scene loaded: 00_START", "Analytics session start", "scene loaded: CanvasScene", "Analytics screen: MAINMENU_SCREEN");
	}

	[Fact]
	public void FacebookIsInitialisedOnceAndItsHideCallbackPausesAndResumesTime()
	{
		string output = StartProgram.FromMenu("facebook hide; wait 1; facebook show");
		StartProgram.InOrder(output, "Facebook: initialized", "Facebook: app activated", "Facebook: game hidden", "time scale: 0", "Facebook: game shown", "time scale: 1");
		// The initialisation line must appear exactly once in the whole run. Hiding the game sets
		// the time scale to 0 and showing it sets it back to 1.
		Assert.Single(output.Split('\n'), l => l.Trim() == "Facebook: initialized");
	}

	[Fact]
	public void AMissingExpansionFileAsksForAFetchAndTheMenuShowsTheVersion()
	{
		string dir = StartProgram.NewDataDir(), obb = Path.Combine(dir, "obb");
		Directory.CreateDirectory(obb);
		// Only the main expansion file exists, so the downloader reports files missing. Once the
		// patch file is added as well, a plain run prints nothing from the downloader.
		File.WriteAllText(Path.Combine(obb, "main.1.com.game.obb"), "");
		string output = StartProgram.FromMenu("texts", dir);
		StartProgram.InOrder(output, "GooglePlayDownloader: expansion files missing in " + obb, "VersionText: v1.0-b1");

		File.WriteAllText(Path.Combine(obb, "patch.1.com.game.obb"), "");
		Assert.DoesNotContain("GooglePlayDownloader", StartProgram.Run("wait 1", dir));
	}

	[Fact]
	public void MetricsAppendsItsStartAndQuitRowsRunAfterRun()
	{
		string dir = StartProgram.NewDataDir();
		StartProgram.Run("wait 1", dir);
		StartProgram.Run("wait 1", dir);
		string[] rows = File.ReadAllLines(Path.Combine(dir, "Metrics.csv"));
		// The third CSV column holds the event, and the second run's rows follow the first run's
		// in the same file.
		Assert.Equal(new[] { "Application started", "Application quit", "Application started", "Application quit" }, rows.Select(r => r.Split(',')[2]));
	}

	// ---- the rules under them, in-process

	[Fact]
	public void AnalyticsHitsCarryTheNamesAndValuesTheGameGives()
	{
		AnalyticsCommon.StartSession();
		AnalyticsCommon.GUAScreenHit("OPTIONS_SCREEN");
		AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.LevelInteraction, AnalyticsCommon.EvAction.Detected, AnalyticsCommon.EvLabel.ByDrone, -1);
		AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.LevelInteraction, AnalyticsCommon.EvAction.Secret, "The Archive", -1);
		AnalyticsCommon.GUALogTiming(AnalyticsCommon.EvCategory.Timings, 95, "01_Level", "LevelTime");
		AnalyticsCommon.GUALogException("broken", true);
		// Only the last six hits are compared, since the static SentHits may already hold hits
		// from other tests in the process.
		Assert.Equal(new[]
		{
			"session start",
			"screen: OPTIONS_SCREEN",
			"event: category=LevelInteraction, action=Detected, label=ByDrone, value=-1",
			"event: category=LevelInteraction, action=Secret, label=The Archive, value=-1",
			"timing: category=Timings, interval=95, name=01_Level, label=LevelTime",
			"exception: description=broken, fatal=True",
		}, GoogleAnalyticsV4.SentHits.Skip(GoogleAnalyticsV4.SentHits.Count - 6));
	}

	/// <summary>Runs the body with Application.persistentDataPath in a fresh folder.</summary>
	static void InDataDir(Action<string> body)
	{
		string before = Environment.GetEnvironmentVariable("GAME_DATA_DIR"), dir = StartProgram.NewDataDir();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		// Unlike the SaveTests helper, this one resets no slot; it only restores the variable.
		try { body(dir); }
		finally { Environment.SetEnvironmentVariable("GAME_DATA_DIR", before); }
	}

	[Fact]
	public void VersionAndObbFilesAreWrittenBackInTheFormTheyAreReadIn()
	{
		InDataDir(dir =>
		{
			string resources = Path.Combine(Application.dataPath, "Resources");
			Directory.CreateDirectory(resources);
			// The files are written into Application.dataPath/Resources and then registered by
			// name with Host, so the read side loads the text just written.
			AppVersion.WriteVersionFile(new VersionObject { Version = "2.1", BuildNumber = 7, PatchNumber = 3 });
			AppOBB.WriteVersionFile(new ObbObject { UsingOBB = false });
			Host.RegisterResource("version", new TextAsset(File.ReadAllText(Path.Combine(resources, "version.txt"))));
			Host.RegisterResource("obb", new TextAsset(File.ReadAllText(Path.Combine(resources, "obb.txt"))));
			VersionObject v = AppVersion.ReadVersionFile();
			Assert.Equal(("2.1", 7, 3), (v.Version, v.BuildNumber, v.PatchNumber));
			Assert.False(AppOBB.ReadVersionFile().UsingOBB);
		});
	}

	static void InScene()
	{
		Host.RegisterScene(43, "TestServices", null);
		Host.LoadFirstScene(43);
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Host.Frame(); }

	[Fact]
	public void MetricsWritesSessionLowFrameRateAndErrorRows()
	{
		InDataDir(dir =>
		{
			InScene();
			var metrics = new GameObject("Metrics").AddComponent<Utils.Metrics.Metrics>();
			// With a threshold of 100 and frames running at 60 FPS, a low-rate row showing FPS: 60
			// is written.
			metrics.LogIfFPSUnder = 100;
			Frames(100);
			Debug.LogError("boom");
			metrics.StartSession();
			metrics.EndSession();
			UnityEngine.Object.DestroyImmediate(metrics.gameObject);
			Debug.LogError("after quit");
			// The first two CSV columns are dropped before matching, which leaves the event and
			// its detail.
			string[] rows = File.ReadAllLines(Path.Combine(dir, "Metrics.csv")).Select(r => string.Join(",", r.Split(',').Skip(2))).ToArray();
			Assert.Equal("Application started", rows.First());
			Assert.Contains("FPS Value is under 100,FPS: 60", rows);
			// The session starts and ends in the same frame, so its duration is zero.
			StartProgram.InOrder(string.Join("\n", rows), "Error occured!,boom,", "Session started", "Session ended,Duration: 00:00:00", "Application quit");
		});
	}

	[Fact]
	public void ArabicWordsAroundLatinOnesAreFixedAsBlocksInALeftToRightLineAndEachLineOnItsOwn()
	{
		const string book = "\uFE8F\uFE8E\uFE98\uFEDB", newWord = "\uFEAA\uFEF3\uFEAA\uFE9F";
		// With false, the result has a leading space and two spaces before the second Arabic
		// block. With the default, the newline becomes Environment.NewLine and each line is fixed
		// on its own.
		Assert.Equal(" " + book + "Unity  " + newWord, ArabicSupport.ArabicFixer.Fix("كتاب Unity جديد", false));
		Assert.Equal(book + Environment.NewLine + newWord, ArabicSupport.ArabicFixer.Fix("كتاب\nجديد"));
	}

	// ---- utility classes, as their callers use them

	static Grid<string> Letters(int columns, int rows)
	{
		// Cell [c, r] gets the letter r * columns + c places after 'a', so Letters(2, 3) reads
		// ab/cd/ef row by row.
		var g = new Grid<string>(columns, rows);
		for (int c = 0; c < columns; c++)
			for (int r = 0; r < rows; r++) g[c, r] = ((char)('a' + r * columns + c)).ToString();
		return g;
	}

	static string Rows(Grid<string> g)
	{
		// Rows are joined with '/', each row reads left to right, and null cells print as '.'.
		return string.Join("/", Enumerable.Range(0, g.Rows).Select(r => string.Concat(Enumerable.Range(0, g.Columns).Select(c => g[c, r] ?? "."))));
	}

	[Fact]
	public void GridRotatesFlipsMergesTrimsAndResizes()
	{
		// ab
		// cd
		// ef
		var g = Letters(2, 3);
		// Rotate(1) turns clockwise, so 2 x 3 becomes 3 x 2. Rotate(6) equals a half turn, since 6
		// mod 4 is 2, and Rotate(3) from there makes five quarter turns in all, the same as one.
		g.Rotate(1);
		Assert.Equal("eca/fdb", Rows(g));
		g.Rotate(-1);
		Assert.Equal("ab/cd/ef", Rows(g));
		g.Rotate(6);
		Assert.Equal("fe/dc/ba", Rows(g));
		g.Rotate(3);
		Assert.Equal("eca/fdb", Rows(g));
		g = Letters(2, 3);
		// Flip(true, false) mirrors the columns and Flip(false, true) the rows; together they make
		// a half turn.
		g.Flip(true, false);
		Assert.Equal("ba/dc/fe", Rows(g));
		g.Flip(false, true);
		Assert.Equal("fe/dc/ba", Rows(g));

		g = Letters(2, 2);
		// AddRow(1, true) adds an empty row at the top and AddColumn one on the right. Removing
		// row 1, then one column from the left, leaves ../d., which Trim cuts down to the single
		// d.
		g.AddRow(1, true);
		g.AddColumn();
		Assert.Equal(".../ab./cd.", Rows(g));
		g.RemoveRowAtIndex(1);
		g.RemoveColumn(1, true);
		Assert.Equal("../d.", Rows(g));
		g.Trim();
		Assert.Equal("d", Rows(g));

		g = Letters(2, 2);
		// Add places the other grid at column -1, row 1, growing the grid one column to the left,
		// so its a fills the empty cell and its b overwrites c. With false, as at (1, 1), cells
		// already set win: d stays and only b lands in the new column. In the 4 x 4 case, a to d
		// are likewise kept over f, g, j and k.
		g.Add(Letters(2, 1), -1, 1);
		Assert.Equal(".ab/abd", Rows(g));
		g = Letters(2, 2);
		g.Add(Letters(2, 1), 1, 1, false);
		Assert.Equal("ab./cdb", Rows(g));
		g = Letters(2, 2);
		g.Add(Letters(4, 4), -1, -1, false);
		Assert.Equal("abcd/eabh/icdl/mnop", Rows(g));
	}

	[Fact]
	public void MessageQueueShowsMessagesInOrderEachForItsDuration()
	{
		InScene();
		var queue = new GameObject("Queue").AddComponent<MessageQueue>();
		var seen = new List<string>();
		var frames = new List<int>();
		// Each event records its text and frame, so order and timing can be checked together.
		queue.OnNextMessage += q => { seen.Add(q.Message.Text); frames.Add(Time.frameCount); };
		queue.OnNoMoreMessages += q => { seen.Add("none"); frames.Add(Time.frameCount); };
		queue.Add("first", 1f);
		queue.Add("second", 0.5f);
		int start = Time.frameCount;
		Frames(120);
		Assert.Equal(new[] { "first", "second", "none" }, seen);
		// picked up on the next frame; then 1 s and 0.5 s of frames (60 and 30, give or take the float sum's last frame)
		Assert.Equal(start + 1, frames[0]);
		Assert.InRange(frames[1] - frames[0], 60, 61);
		Assert.InRange(frames[2] - frames[0], 90, 91);
		Assert.Null(queue.Message);
		UnityEngine.Object.DestroyImmediate(queue.gameObject);
	}

	[Fact]
	public void LimitedQueueKeepsOnlyTheNewestItemsUpToItsLimit()
	{
		// Enqueuing 1 to 5 with a limit of 3 drops the oldest items, leaving 3, 4, 5; lowering the
		// limit to 2 trims the queue at once to 4, 5.
		var q = new LimitedQueue<int>(3);
		for (int i = 1; i <= 5; i++) q.Enqueue(i);
		Assert.Equal(new[] { 3, 4, 5 }, q);
		q.Limit = 2;
		Assert.Equal(new[] { 4, 5 }, q);
	}

	[Fact]
	public void HelpersFindLabelledObjectsInstantiateFadeAndConvert()
	{
		InScene();
		GameObject a = null, b = null;
		Host.Build(() =>
		{
			a = new GameObject("A");
			a.AddComponent<Labeled>().Labels = new List<string> { "enemy", "drone" };
			b = new GameObject("B");
			b.AddComponent<Labeled>().Labels = new List<string> { "enemy" };
			b.SetActive(false);
			b.transform.SetParent(a.transform);
		});
		// b was inactive while built and is activated only now; the finds return a before its
		// child b.
		b.SetActive(true);
		Assert.Equal(new[] { a, b }, Labeled.FindGameObjectsContainingLabel("enemy"));
		Assert.Equal(new[] { a }, Labeled.FindGameObjectsContainingAllLabels(new[] { "enemy", "drone" }));
		Assert.Empty(Labeled.FindGameObjectsContainingAnyLabels(new[] { "item" }));
		b.SetActive(false);
		// b is inactive again, yet FindObjectsOfTypeAll still counts both Labeled components.
		Assert.Equal(2, GameObjectHelper.FindObjectsOfTypeAll<Labeled>().Count);
		a.transform.position = new Vector3(1, 2, 3);
		// The copy is placed at the parent's position (1, 2, 3) plus the up offset, giving (1, 3,
		// 3).
		Assert.Equal(new Vector3(1, 3, 3), GameObjectHelper.Instantiate(b, a.transform, Vector3.up).transform.position);
		UnityEngine.Object.DestroyImmediate(a);
		// Destroying a also destroys its child b, and the label search then returns null rather
		// than an empty result.
		Assert.Null(Labeled.FindGameObjectsContainingLabel("drone"));

		var fade = new GameObject("Fade");
		fade.SetActive(false);
		AudioSource source = fade.AddComponent<AudioSource>();
		// The fade is set up while inactive. Once activated it runs from 1 to 0.5: halfway after
		// 30 frames and finished after 61.
		fade.AddComponent<FadeAudioSource>().Start = 1f;
		fade.GetComponent<FadeAudioSource>().End = 0.5f;
		fade.SetActive(true);
		Assert.Equal(1f, source.volume);
		Frames(30);
		Assert.Equal(0.75f, source.volume, 2);
		Frames(31);
		Assert.Equal(0.5f, source.volume);
		UnityEngine.Object.DestroyImmediate(fade);

		int[] cards = { 1, 2, 3, 4, 5, 6 };
		cards.Shuffle();
		// Shuffle may change the order but keeps the same six elements.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, cards.OrderBy(x => x));
		// FindFirst gives the start index, here 4, or -1 when the word is absent.
		Assert.Equal(4, "the secret word".FindFirst("secret"));
		Assert.Equal(-1, "the secret word".FindFirst("code"));
		Assert.Equal(new Vector3(-1, 2, -3), new Vector3(1, -2, 3).Invert());
		var ui = new GameObject("UI", typeof(RectTransform));
		var rt = (RectTransform)ui.transform;
		rt.sizeDelta = new Vector2(200, 100);
		rt.position = new Vector3(300, 1000, 0);
		// A 200-wide rect centred at x 300 starts at x 300 - 200 / 2 = 200.
		Assert.Equal(new Rect(200, 30, 200, 100), ClassExtensions.RectTransformToScreenSpace(rt));
		var animator = ui.AddComponent<Animator>();
		animator.runtimeAnimatorController = new RuntimeAnimatorController().AddParameter("Walking", AnimatorControllerParameterType.Bool);
		Assert.True(animator.ContainsParam("Walking"));
		Assert.False(animator.ContainsParam("Jump"));
		AudioSource template = ui.AddComponent<AudioSource>();
		template.volume = 0.3f;
		template.loop = true;
		// AddComponent(template) gives the new source the template's volume and loop settings.
		AudioSource copy = new GameObject("Copy").AddComponent(template);
		Assert.Equal((0.3f, true), (copy.volume, copy.loop));
		UnityEngine.Object.DestroyImmediate(ui);

		var cam = new GameObject("Camera").AddComponent<Camera>();
		var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
		// A point at (0, 0, 10) lies on the axis of a camera at the origin and must map to (0, 0)
		// on the canvas.
		Assert.Equal(Vector2.zero, canvas.WorldToCanvas(new Vector3(0, 0, 10), cam));
	}
}
