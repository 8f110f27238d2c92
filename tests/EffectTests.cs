/*
 * Checks the visual effects and their views. Two tests script the whole game through StartProgram.
 * The rest build a one-off scene with TestScene, add components with Add, and drive them with Host
 * frames or timed runs. Their alphas, positions and texts are compared with values worked out from
 * the set durations and linear easings. GameView.Instance and CameraManager.Instance are set or
 * cleared around each use, and the clock test restores TZ afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Evdarel;
using Evdarel.CameraManagement;
using Kino;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EffectTests
{
	/// <summary>
	/// Every StartProgram run in this class uses one fresh data directory, set before the first
	/// test runs.
	/// </summary>
	static EffectTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>What each `texts` printed for the named text, in order.</summary>
	static string[] Values(string output, string name) { return output.Split('\n').Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2)).ToArray(); }

	[Fact]
	public void TheMainMenuShowsTheClockAtTheDeviceTimeAndNewReadoutsEachTimeItOpens()
	{
		// Options and back reopens the main menu, so its readouts are drawn a second time.
		string output = StartProgram.FromMenu("texts; click OptionsButton; click BackButton; texts");
		DateTime now = DateTime.Now;
		string[] hours = Values(output, "ClockHours"), minutes = Values(output, "ClockMinutes"), readouts = Values(output, "DataValue1");
		// The second reading may be a minute behind DateTime.Now, because the clock was read first
		// and the minute can turn in between.
		Assert.Contains(hours[1] + ":" + minutes[1], new[] { now.AddMinutes(-1).ToString("HH:mm"), now.ToString("HH:mm") });
		Assert.Equal(2, readouts.Length);
		// A readout is three digits, a point, two digits and one capital letter. The two openings
		// must show different values.
		Assert.Matches(@"^\d{3}\.\d{2}[A-Z]$", readouts[0]);
		Assert.NotEqual(readouts[0], readouts[1]);
		Assert.DoesNotContain("Exception: ", output);
	}

	[Fact]
	public void EveryEffectRunsInItsScenesTheNodeVizShowsTheNextNodesUntilTurnedOffAndTheOrbitCameraFollowsTheTilt()
	{
		// Goes past the credits into level 1, then swipes through the effect nodes to the orbit.
		// It tilts the device, switches node viz off in the pause options, swipes back, and leaves
		// to the main menu.
		string output = StartProgram.FromMenu("click CreditsButton; wait 3; key Escape; click LevelSelectButton; click Level_1; wait 1; click DetailPlayButton; wait 1; texts; "
			+ "click LoadContinueButton; wait 5.5; swipe down; wait 1.5; swipe left; wait 1.5; swipe left; wait 1.5; swipe left; wait 1.5; state; tilt -20 0 0; wait 2; state; "
			+ "tilt 0 0 0; click PauseButton; click PauseOptionsButton; click NodeVizToggle; click BackButton; click ResumeButton; swipe right; wait 1.5; "
			+ "click PauseButton; click PauseMainMenuButton; click YesButton; wait 3; state");
		// Each "node viz" line must come before the node it points to is reached. "(-2" only
		// matches the start of the tilted orbit camera's x coordinate.
		StartProgram.InOrder(output, "FakeFillText: ", "scene loaded: 01_Level", "node viz: Node_EffectGate", "node: Node_EffectGate", "node viz: Node_Effects", "node: Node_Effects",
			"node viz: Node_Orbit", "node: Node_Orbit", "camera: VCam_Orbit", "node: Node_Orbit, camera: VCam_Orbit at (-12.0, 10.0, -12.0)",
			"node: Node_Orbit, camera: VCam_Orbit at (-2", "state: OPTIONS_SCREEN", "node: Node_Effects", "state: MAINMENU_SCREEN, scene: 00_START");
		// Once the options screen has switched node viz off, no more node viz lines may be
		// printed.
		Assert.DoesNotContain("node viz: Node_", output.Substring(output.IndexOf("state: OPTIONS_SCREEN")));
		Assert.DoesNotContain("Exception: ", output);
	}

	/// <summary>A scene of its own with a main camera, the objects that build adds, woken together.</summary>
	static void TestScene(int index, Action build)
	{
		// The builder runs when the scene loads. It puts a main camera with a DigitalGlitch at (0,
		// 10, -10), then adds the test's own objects.
		Host.RegisterScene(index, "TestEffects" + index, () =>
		{
			var cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(0f, 10f, -10f);
			cam.AddComponent<Camera>();
			cam.AddComponent<DigitalGlitch>();
			build?.Invoke();
		});
		Host.LoadFirstScene(index);
		// One frame, so the new components have had Start and a first Update before the test acts.
		Host.Frame();
	}

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		// A null parent leaves the object at the scene root.
		go.transform.SetParent(parent);
		return go.AddComponent<T>();
	}

	[Fact]
	public void ABuildingFadeRestoresFromTheProgressStopsTheFadeItReversesAndHidesAllAtGameStart()
	{
		BuildingFadeController building = null;
		FadeOutObjectNodeEffect fadeOut = null;
		FadeInObjectNodeEffect fadeIn = null;
		MeshRenderer glass = null;
		CollectableView coin = null;
		TestScene(75, () =>
		{
			// The effects wake before the building's controller, as Unity may order them.
			fadeOut = Add<FadeOutObjectNodeEffect>("Node_FadeOut");
			fadeIn = Add<FadeInObjectNodeEffect>("Node_FadeIn");
			building = Add<BuildingFadeController>("Building");
			glass = Add<MeshRenderer>("Glass", building.transform);
			// The glass is half transparent, so 0.5 is the alpha a fade back in must end on.
			glass.material = new Material().With("_Color", new Color(1f, 1f, 1f, 0.5f));
			var holder = new GameObject("Holder");
			// The coin sits under an inactive holder, so the test checks its own activeSelf flag,
			// which the fade controller sets.
			holder.SetActive(false);
			coin = Add<CollectableView>("Coin", holder.transform);
			building.TransparentFadeMeshes = new List<MeshRenderer> { glass };
			building.FadeNodes = new List<NodeView> { null };
			building.FadeCollectables = new List<CollectableView> { coin };
			// Both effects drive the one building with one-second linear fades, and each reverses
			// itself when the player leaves.
			fadeOut.Controller = fadeIn.Controller = building;
			fadeOut.FadeDuration = fadeIn.FadeDuration = 1f;
			fadeOut.FadeEasing = fadeIn.FadeEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			fadeOut.FadeBackInOnLeave = fadeIn.FadeBackOutOnLeave = true;
		});
		var go = new GameObject("GameView");
		go.SetActive(false);
		// The GameView is added inactive and given a player, so the effects' calls have a player
		// to pass.
		GameView.Instance = go.AddComponent<GameView>();
		GameView.Instance.RegisterPlayer(go.AddComponent<PlayerView>());
		PlayerView player = GameView.Instance.Player;
		// The glass's alpha each frame: a reversed fade only moves one way.
		float[] Alphas() { return Enumerable.Range(0, 66).Select(i => { Host.Frame(); return glass.material.color.a; }).ToArray(); }
		// The building counts as hidden when its name is in the level progress's set of invisible
		// fade controllers.
		bool Hidden() { return LevelProgress.CurrentProgress.InvisibleFadeControllers.Contains("Building"); }

		LevelProgress.CurrentProgress = new LevelProgressData(1);
		// The progress records the building as invisible before loading, so OnProgressLoaded must
		// hide it and switch the coin off.
		LevelProgress.CurrentProgress.UpdateFadeController(building, false);
		LevelProgress.OnProgressLoaded();
		Assert.False(building.IsVisible || coin.gameObject.activeSelf);
		Host.Run(0.1f);
		// Undoing the fade out fades the building back in. Alpha may only rise, ending at the
		// glass's 0.5.
		fadeOut.ReallyUndoEffect(player);
		float[] shown = Alphas();
		Assert.True(shown.Zip(shown.Skip(1), (a, b) => b >= a).All(up => up));
		Assert.Equal(0.5f, shown.Last());

		// With ResetOnGameStart set, GameStart fades the building to alpha 0, marks it hidden and
		// switches the coin off.
		fadeIn.ResetOnGameStart = true;
		fadeIn.GameStart();
		Assert.Equal(0f, Alphas().Last());
		Assert.True(Hidden() && !coin.gameObject.activeSelf);
		// The fade in runs for 0.1 s and is then undone mid-fade. From there alpha may only fall,
		// to 0, so the reversal stopped the running fade.
		fadeIn.ReallyDoEffect(player);
		Host.Run(0.1f);
		fadeIn.ReallyUndoEffect(player);
		float[] hidden = Alphas();
		Assert.True(hidden.Zip(hidden.Skip(1), (a, b) => b <= a).All(down => down));
		Assert.Equal(0f, hidden.Last());
		GameView.Instance = null;
		UnityEngine.Object.DestroyImmediate(go);
	}

	[Fact]
	public void AHackCameraDoneAgainWithinItsUndoDelayIsNotRevertedByTheEarlierUndo()
	{
		HackCameraChangeNodeEffect hack = null;
		GameObject Cam(string name, bool initial)
		{
			VirtualCamera vc = Add<VirtualCamera>(name);
			vc.IsInitalCamera = initial;
			Add<CinemachineVirtualCamera>("CM " + name, vc.transform);
			return vc.gameObject;
		}
		// Cleared so the CameraManager built in the scene becomes the instance.
		CameraManager.Instance = null;
		TestScene(76, () =>
		{
			GameObject.Find("Main Camera").AddComponent<PostProcessLayer>().gameObject.AddComponent<PostProcessVolume>();
			new GameObject("AUTOGEN_CinemachineRuntime");
			Add<CameraManager>("CameraManager");
			Cam("VCam_Game", true);
			hack = Add<HackCameraChangeNodeEffect>("Node_Hack");
			hack.NewCamera = Cam("VCam_Hack", false);
			// The hack camera starts inactive, and VCam_Game is the initial camera.
			hack.NewCamera.SetActive(false);
			hack.UndoDelay = 1f;
		});
		// Timeline: the effect is done at 0.1 s and undone at 0.2 s, so with UndoDelay 1 its
		// switch back falls due at 1.2 s. Done again at 0.7 s and checked at 1.7 s, the hack
		// camera must still be current and active.
		Host.Run(0.1f);
		hack.ReallyDoEffect(null);
		Host.Run(0.1f);
		hack.ReallyUndoEffect(null);
		Host.Run(0.5f);
		hack.ReallyDoEffect(null);
		Host.Run(1f);
		Assert.Same(hack.NewCamera, CameraManager.Instance.CurrentCamera);
		Assert.True(hack.NewCamera.activeSelf);
		CameraManager.Instance = null;
	}

	/// <summary>The zone whose Etc/GMT offset puts the local hour at the given one.</summary>
	static void LocalHour(int hour)
	{
		// Example: hour 21 at UTC hour 3 gives (18 % 24 + 24) % 24 = 18. That is above 14, so it
		// becomes -6, and 3 − 6 wraps to 21. Hour 5 at UTC 20 gives (−15 % 24 + 24) % 24 = 9. The
		// result always lies between -9 and 14, inside the range of the Etc zones.
		int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
		if (offset > 14) offset -= 24;
		// Etc/GMT names carry the inverted sign, so an offset of +9 hours is written Etc/GMT-9.
		Environment.SetEnvironmentVariable("TZ", offset == 0 ? "Etc/GMT" : "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
		// Drops the cached local zone, so the next DateTime.Now reads TZ again.
		TimeZoneInfo.ClearCachedData();
	}

	[Fact]
	public void TheClockShowsTheLocalTimeAndBlinksItsWarningFrom22To6()
	{
		DigitalClockController clock = null;
		TestScene(70, () =>
		{
			clock = Add<DigitalClockController>("Clock");
			clock.Hours = Add<Text>("Hours");
			clock.Minutes = Add<Text>("Minutes");
			clock.Warning = Add<Text>("Warning");
			clock.BlinkIntervall = 0.5f;
		});
		string tz = Environment.GetEnvironmentVariable("TZ");
		try
		{
			// 21 and 6 must not warn, while 22 and 5 must, so the window runs from 22 up to but
			// not including 6.
			foreach (var (hour, warns) in new[] { (21, false), (22, true), (5, true), (6, false) })
			{
				LocalHour(hour);
				var shown = new List<bool>();
				// Samples whether the warning is shown on each of 66 frames.
				for (int i = 0; i < 66; i++) { Host.Frame(); shown.Add(clock.Warning.enabled); }
				Assert.Equal(hour.ToString("00") + ":" + DateTime.Now.ToString("mm"), clock.Hours.text + ":" + clock.Minutes.text);
				// Blinking toggles once each interval: about twice in 1.1 s.
				int toggles = shown.Zip(shown.Skip(1), (a, b) => a != b).Count(t => t);
				// A warning hour needs at least two toggles. Any other hour must never show the
				// warning at all.
				Assert.True(warns ? toggles >= 2 : !shown.Any(on => on), hour + ": " + toggles + " toggles");
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", tz);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void TheGyroOrbitKeepsStillInsideItsDeadZoneEitherWayAndBothReadersWrapTheAngle()
	{
		// Level gyro before the scene wakes, so the starting orientation is the reference.
		Host.SetGyro(Quaternion.identity);
		GyroOrbit orbit = null;
		RectTransform layer = null;
		iPadVR pivot = null;
		TestScene(71, () =>
		{
			pivot = Add<iPadVR>("VRPivot");
			orbit = Add<GyroOrbit>("VCam_Orbit");
			// The orbit's Cinemachine camera gets a LookAt target to orbit around.
			Add<CinemachineVirtualCamera>("CM VCam_Orbit", orbit.transform).LookAt = new GameObject("Target").transform;
			layer = new GameObject("Layer", typeof(RectTransform)).GetComponent<RectTransform>();
			layer.gameObject.AddComponent<GyroParallax>();
		});
		ICinemachineCamera vcam = orbit.GetComponentInChildren<ICinemachineCamera>();
		// Sets the device pitch, lets 3 s pass so the camera settles, and returns its tracking
		// offset.
		Vector3 Tilt(float x)
		{
			Host.SetGyro(Quaternion.Euler(x, 0f, 0f));
			Host.Run(3f);
			return vcam.TransposerTrackingOffset;
		}

		// Strength 0.1: tilts under 10 degrees either way, across 0 too, leave the camera still.
		Assert.True(Tilt(5f).magnitude < 0.01f);
		Assert.True(Tilt(-5f).magnitude < 0.01f);
		// The parallax layer ends at twice the last tilt: -5° gives -10.
		Assert.Equal(-10f, layer.anchoredPosition.x, 3);
		// 20 degrees either way orbits the camera about 14 units (its distance) round, to either side.
		Vector3 left = Tilt(-20f);
		Quaternion leftPivot = pivot.transform.rotation;
		Vector3 right = Tilt(20f);
		Assert.True(left.magnitude > 12f && right.magnitude > 12f);
		// The sign of z tells the side, so opposite tilts put the camera on opposite sides.
		Assert.True(left.z > 0f && right.z < 0f);
		// 20° of tilt puts the layer at 40.
		Assert.Equal(40f, layer.anchoredPosition.x, 3);
		// The VR pivot turns with the device, as far as it is tilted.
		Assert.Equal(40f, Quaternion.Angle(leftPivot, pivot.transform.rotation), 1);
		// Leaves the gyro level for later tests.
		Host.SetGyro(Quaternion.identity);
	}

	[Fact]
	public void TheBlinkersFollowASineOfTimeAndTheFakeFillRunsFromEmptyToFullOnEachEnable()
	{
		Image image = null, fillImage = null;
		Text text = null;
		FakeFillAnimation fill = null;
		TestScene(72, () =>
		{
			image = Add<Image>("Dot");
			image.gameObject.AddComponent<UIImageBlinker>().Speed = Mathf.PI;
			text = Add<Text>("Label");
			UITextBlinker textBlinker = text.gameObject.AddComponent<UITextBlinker>();
			textBlinker.Speed = Mathf.PI;
			textBlinker.Offset = 0.5f;
			fillImage = Add<Image>("Fill");
			fill = fillImage.gameObject.AddComponent<FakeFillAnimation>();
			fill.FillImage = fillImage;
			fill.FillText = Add<Text>("FillText");
			fill.FillDuration = 1f;
			fill.FillEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		});

		// At speed pi a blink takes 2 s; the text, half a second later in its cycle, is a quarter blink apart, and one
		// second on both alphas are negated (below zero for half of each blink).
		float a = image.color.a, t = text.color.a;
		// With one alpha the sine and the other the cosine of the same phase, their squares sum to
		// 1 at any moment.
		Assert.Equal(1f, a * a + t * t, 3);
		Host.Run(0.5f);
		// Half of a one-second linear fill after 0.5 s.
		Assert.Equal(0.5f, fillImage.fillAmount, 1);
		Assert.Matches(@"^\d+%$", fill.FillText.text);
		Host.Run(0.5f);
		Assert.Equal(-a, image.color.a, 2);
		Assert.Equal(-t, text.color.a, 2);
		Host.Run(0.1f);
		// After 1.1 s the fill has finished, at full and 100%.
		Assert.Equal(new object[] { 1f, "100%" }, new object[] { fillImage.fillAmount, fill.FillText.text });
		fillImage.gameObject.SetActive(false);
		// Disabling empties the fill straight away.
		Assert.Equal(0f, fillImage.fillAmount);
		fillImage.gameObject.SetActive(true);
		// Enabling again restarts the text at 0%.
		Assert.Equal("0%", fill.FillText.text);
	}

	[Fact]
	public void TheAutoScrollScrollsDownAgainEachTimeItIsEnabled()
	{
		Scrollbar scroll = null;
		TestScene(76, () =>
		{
			scroll = Add<Scrollbar>("Scrollbar");
			AutoScroll auto = scroll.gameObject.AddComponent<AutoScroll>();
			auto.VerticalScrollbar = scroll;
			// At speed 1 a full scroll takes a second.
			auto.ScrollSpeed = 1f;
		});
		Host.Run(1.1f);
		// After 1.1 s the bar has reached 0.
		Assert.Equal(0f, scroll.value);
		scroll.gameObject.SetActive(false);
		// Re-enabling starts the scroll again from the top: after 0.5 s at speed 1, the value is 1
		// − 0.5 = 0.5.
		scroll.gameObject.SetActive(true);
		Host.Run(0.5f);
		Assert.Equal(0.5f, scroll.value, 1);
	}

	[Fact]
	public void ARendererAddedToTheSharedDistanceShaderBeforeThereIsAPlayerGetsThePlayersPosition()
	{
		SharedDistanceShaderPlayerData wall = null;
		TestScene(78, () =>
		{
			var view = new GameObject("GameView");
			view.SetActive(false);
			// The GameView is inactive and has no player yet when the wall is built.
			GameView.Instance = view.AddComponent<GameView>();
			wall = Add<SharedDistanceShaderPlayerData>("Wall");
		});
		MeshRenderer sign = Add<MeshRenderer>("Sign");
		sign.sharedMaterial = new Material(Shader.Find("Custom/DistanceAlpha"));
		// The renderer is added while there is still no player.
		wall.AddRenderer(sign);
		var player = new GameObject("Player");
		player.SetActive(false);
		player.transform.position = new Vector3(1f, 2f, 3f);
		GameView.Instance.RegisterPlayer(player.AddComponent<PlayerView>());
		// After Ini and one frame, the sign's material must hold the player's (1, 2, 3) with w 0.
		wall.Ini();
		Host.Run(0.1f);
		Assert.Equal(new Vector4(1f, 2f, 3f, 0f), sign.sharedMaterial.GetVector("_PlayerPos"));
		GameView.Instance = null;
	}

	[Fact]
	public void TheScreenFaderFadesToBlackAndBackOnGameViewsEvents()
	{
		ScreenFadeController fade = null;
		Image fader = null;
		TestScene(73, () =>
		{
			fade = Add<ScreenFadeController>("Canvas_ScreenFade");
			fader = Add<Image>("Fader", fade.transform);
			fader.color = new Color(0f, 0f, 0f, 0f);
			// Linear easings, and a fader that starts fully clear.
			fade.FadeToBlackEasing = fade.FadeToGameEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		});
		// A fade to the game while already clear must keep alpha at 0.
		GameView.OnFadeToGame();
		Host.Run(0.1f);
		Assert.Equal(0f, fader.color.a);
		GameView.OnFadeToBlack();
		Host.Run(0.5f);
		// Halfway after 0.5 s, so each fade takes one second.
		Assert.Equal(0.5f, fader.color.a, 1);
		// IsBlack turns true only once the fade to black has finished.
		Assert.False(fade.IsBlack);
		Host.Run(0.6f);
		Assert.True(fade.IsBlack);
		Assert.Equal(new Color(0f, 0f, 0f, 1f), fader.color);
		GameView.OnFadeToGame();
		Host.Run(0.5f);
		Assert.Equal(0.5f, fader.color.a, 1);
		Host.Run(0.6f);
		Assert.False(fade.IsBlack);
		Assert.Equal(0f, fader.color.a);
		// A fade to the game that comes while the fade to black runs turns it back.
		GameView.OnFadeToBlack();
		Host.Run(0.5f);
		GameView.OnFadeToGame();
		// The reversed fade must end clear within 1.1 s, with IsBlack false.
		Host.Run(1.1f);
		Assert.False(fade.IsBlack);
		Assert.Equal(0f, fader.color.a);
		UnityEngine.Object.DestroyImmediate(fade.gameObject);
	}

	[Fact]
	public void ATerminalsLineBuildsUpItsThreeSegmentsWithinItsBuildUpTime()
	{
		TestScene(75, null);
		var terminal = new GameObject("Terminal");
		terminal.SetActive(false);
		TerminalView owner = terminal.AddComponent<TerminalView>();
		owner.runtimeModel = Host.Asset<TerminalModel>("TestTerminal", m => m.BuildMoveEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f));
		TerminalVisualizer viz = Add<TerminalVisualizer>("TerminalViz");
		// Line from the origin to (4, 0, 0) with a build-up time of 2, owned by the inactive
		// terminal, whose model gives a linear build easing.
		viz.SetUp(Vector3.zero, new Vector3(4f, 0f, 0f), 2f, owner);
		// A second's build up gives each segment a quarter of it: the three are drawn within 0.9 s.
		Host.Run(0.9f);
		// Point 3 is the end of the third segment, so reaching (4, 0, 0) means all three segments
		// are drawn.
		Assert.Equal(new Vector3(4f, 0f, 0f), viz.GetComponentInChildren<LineRenderer>().GetPosition(3));
	}

	[Fact]
	public void TheFlashbackBlendsItsImagesByGlitchesCrossFadesOnlyWhenNotOverAnotherSceneAndDestroysItself()
	{
		// The flashback scene is registered with its own builder, so it can be loaded both
		// additively and as the first scene.
		Host.RegisterScene(Flashback.BuildIndex, Flashback.Name, Flashback.BuildScene);
		TestScene(74, null);
		// Loaded additively over scene 74, it must come up inverted and without an AudioListener
		// of its own.
		SceneManager.LoadScene(Flashback.BuildIndex, LoadSceneMode.Additive);
		Host.Frame();
		StoryGlitch over = StoryGlitch.Instance;
		Assert.True(over.Inverted);
		Assert.True(over.GetComponentInChildren<AudioListener>() == null);
		AnalogGlitch analog = UnityEngine.Object.FindObjectOfType<AnalogGlitch>();
		DigitalGlitch digital = Camera.main.GetComponent<DigitalGlitch>();
		bool glitched = false, digitalGlitched = false;
		// Over 600 frames, the analog glitch must be on at some point, and the camera's digital
		// glitch must have some intensity.
		for (int i = 0; i < 600; i++) { Host.Frame(); glitched |= analog.enabled; digitalGlitched |= digital.intensity > 0f; }
		Assert.True(glitched && digitalGlitched);
		// Over the level it is inverted: it ends on the real-life image, without the logo and the music's cross-fade.
		Assert.False(analog.enabled || GameObject.Find("GameImage").GetComponent<SpriteRenderer>().enabled);
		Assert.Null(GameObject.Find("Logo"));
		Assert.False(over.GetComponents<AudioSource>()[1].isPlaying);
		Host.Run(9f);
		// The Unity object compares equal to null once it has been destroyed, so this checks that
		// the flashback destroyed itself.
		Assert.True(over == null);
		// Its scene is left with no roots, and the main camera's digital glitch is back at 0.
		Assert.Equal(0, SceneManager.GetSceneByBuildIndex(Flashback.BuildIndex).rootCount);
		Assert.Equal(0f, digital.intensity);

		// Loaded as the active scene it ends on the game image with the logo, and cross-fades to its second track.
		Host.LoadFirstScene(Flashback.BuildIndex);
		// LoadFirstScene replaced the test scene, so a new main camera with a DigitalGlitch is
		// needed.
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().gameObject.AddComponent<DigitalGlitch>();
		AudioSource[] tracks = StoryGlitch.Instance.GetComponents<AudioSource>();
		// The second track plays from the cross-fade's start.
		for (int i = 0; i < 600 && tracks[0].volume == 1f; i++) Host.Frame();
		Assert.True(tracks[1].isPlaying);
		Host.Run(10f);
		Assert.False(StoryGlitch.Instance.Inverted);
		Assert.True(GameObject.Find("Logo").activeSelf);
		// After the cross-fade, the first track is silent and the second plays at full volume.
		Assert.Equal(new[] { 0f, 1f }, tracks.Select(s => s.volume));
		Assert.True(tracks[1].isPlaying);
		// Lets the flashback run on to its end.
		Host.Run(9f);
	}
}
