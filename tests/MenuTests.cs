/*
 * Checks the menus in two ways. Scripted runs through StartProgram.FromMenu must log the expected
 * states and texts in order, and some are repeated on one data folder to see settings survive a
 * restart. In-process scenes are built through Host, with components set up by hand and stepped
 * frame by frame. Those tests share static singletons (Lang, MusicManager, CameraManager) and
 * PlayerPrefs, so each sets what it needs and clears them at its end. Small helpers add
 * components, hold objects inactive while they are set up, and build canvases with child panels.
 */
using System;
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.CameraManagement;
using Localization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Utils.Helpers;
using Xunit;
using State = Evdarel.GameController.State;

public class MenuTests
{
	// In-process tests write their settings to a folder of their own.
	static MenuTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>A data folder with a save of someone who has played, so the main menu shows its secrets button.</summary>
	static string PlayedDataDir()
	{
		string dir = StartProgram.NewDataDir();
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true });
		return dir;
	}

	[Fact]
	public void TheMenuButtonsGoToEachScreenAndBack()
	{
		string output = StartProgram.FromMenu("click SecretsButton; texts; click BackButton; click OptionsButton; texts; click BackButton; "
			+ "click OptionsButton; click MainMenuButton; texts; click NoButton; click MainMenuButton; click YesButton; "
			+ "click CreditsButton; texts; click BackButton; click LevelSelectButton", PlayedDataDir());
		StartProgram.InOrder(output, "state: MAINMENU_SECRETS_OVERVIEW", "SecretsTitle: Secrets", "state: MAINMENU_SCREEN",
			"state: OPTIONS_SCREEN", "OptionsTitle: Options", "state: MAINMENU_SCREEN",
			"state: OPTIONS_SCREEN", "state: CONFIRM_MAINMENU", "ConfirmQuestion: Back to the main menu?", "YesButtonLabel: Yes",
			"state: OPTIONS_SCREEN", "state: CONFIRM_MAINMENU", "state: MAINMENU_SCREEN",
			"state: CREDITS_SCREEN", "CreditsTitle: Credits", "state: MAINMENU_SCREEN", "state: LEVEL_SELECT_SCREEN");
	}

	[Fact]
	public void TheHardwareBackButtonLeavesEachMenuScreen()
	{
		// Escape returns each menu screen to the main menu, except the confirm dialog, where the
		// final state still reads CONFIRM_MAINMENU.
		string output = StartProgram.FromMenu("click SecretsButton; key Escape; click OptionsButton; key Escape; click CreditsButton; key Escape; "
			+ "click LevelSelectButton; key Escape; click OptionsButton; click MainMenuButton; key Escape; state", PlayedDataDir());
		StartProgram.InOrder(output, "state: MAINMENU_SECRETS_OVERVIEW", "state: MAINMENU_SCREEN", "state: OPTIONS_SCREEN", "state: MAINMENU_SCREEN",
			"state: CREDITS_SCREEN", "state: MAINMENU_SCREEN", "state: LEVEL_SELECT_SCREEN", "state: MAINMENU_SCREEN",
			"state: OPTIONS_SCREEN", "state: CONFIRM_MAINMENU", "state: CONFIRM_MAINMENU, scene: 00_START");
	}

	[Fact]
	public void EveryOptionSurvivesARestartAndIsShownAgain()
	{
		string dir = StartProgram.NewDataDir();
		// The first texts and values show the defaults: music 100%, voice 75%, and battery Low at
		// slider 0. Each toggle click flips it, so the second run must show them reversed, except
		// pinch-to-zoom.
		string first = StartProgram.FromMenu("click OptionsButton; texts; values; set MusicSlider 0.5; set SFXSlider 0; set VoiceSlider 0.3; set BatterySlider 2; "
			+ "click RightHandButton; click DevModeToggle; click NodeVizToggle; click MultiMoveToggle; click PinchZoomToggle; texts", dir);
		StartProgram.InOrder(first, "MusicPercent: 100%", "VoicePercent: 75%", "BatteryModeText: Low",
			"MusicSlider: 1", "VoiceSlider: 0.75", "BatterySlider: 0", "DevModeToggle: off", "NodeVizToggle: on", "MultiMoveToggle: on", "PinchZoomToggle: off",
			"MusicPercent: 50%", "SFXPercent: 0%", "VoicePercent: 30%", "BatteryModeText: High");

		string second = StartProgram.FromMenu("click OptionsButton; texts; values; click MainMenuButton; texts", dir);
		StartProgram.InOrder(second, "MusicPercent: 50%", "SFXPercent: 0%", "VoicePercent: 30%", "BatteryModeText: High",
			"MusicSlider: 0.5", "SFXSlider: 0", "VoiceSlider: 0.3", "BatterySlider: 2", "DevModeToggle: on", "NodeVizToggle: off", "MultiMoveToggle: off",
			// The options screen always shows pinch-to-zoom off ("hidden now"), though the setting is kept.
			"PinchZoomToggle: off", "state: CONFIRM_MAINMENU", "ConfirmQuestionRight: Back to the main menu?");
		// The prefs file beside the data folder keeps pinch-to-zoom at 1 although the screen shows
		// it off.
		Assert.Contains("i\tpinchtozoom\t1", File.ReadAllText(dir + ".prefs"));
	}

	[Fact]
	public void TheLanguageSwitchesEveryTextAndSurvivesARestart()
	{
		string dir = StartProgram.NewDataDir();
		string first = StartProgram.FromMenu("click OptionsButton; click NextLangButton; texts", dir);
		// "<" and ">" are not keys of the table, so they show as they are.
		StartProgram.InOrder(first, "OptionsTitle: Optionen", "BatteryModeText: Niedrig", "PreviousLangButtonLabel: <", "CurrentLanguage: Deutsch", "BackButtonLabel: Zurück");

		// The second run opens in German without being asked, so the language came from the first
		// run. PreviousLangButton then goes back to English.
		string second = StartProgram.FromMenu("texts; click OptionsButton; click PreviousLangButton; texts", dir);
		StartProgram.InOrder(second, "Title: Hauptmenü", "OptionsButtonLabel: Optionen", "OptionsTitle: Options", "BatteryModeText: Low", "CurrentLanguage: English");
	}

	[Fact]
	public void TheCreditsMoveOnBySwipesAndByThemselvesThenReturnToTheMainMenu()
	{
		// With no input after the swipes, 16 seconds of waiting bring the credits back to
		// MAINMENU_SCREEN on their own.
		string output = StartProgram.FromMenu("click CreditsButton; texts; swipe left; texts; swipe right; texts; wait 5; texts; wait 11; state");
		StartProgram.InOrder(output, "state: CREDITS_SCREEN", "CreditsText1: Design and programming", "CreditsText2: Music and sound",
			"CreditsText1: Design and programming", "CreditsText2: Music and sound", "state: MAINMENU_SCREEN", "state: MAINMENU_SCREEN, scene: 00_START");
	}

	/// <summary>
	/// On an active object Awake has already run inside AddComponent, so values given through set
	/// are not seen there.
	/// </summary>
	static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		T c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	/// <summary>
	/// The object is left inactive and never activated here, so the component's Awake and OnEnable
	/// do not run. Callers do by hand what they need, as TestLang calls Initalize.
	/// </summary>
	static T Inactive<T>(Action<T> set = null) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return Add(go, set);
	}

	static Lang TestLang()
	{
		Lang lang = Inactive<Lang>(l =>
		{
			l.Languages = new[] { SystemLanguage.English, SystemLanguage.German };
			// Each row gives a key its English and German text. For example, 00_MEDIUM reads
			// Medium, and Mittel after NextLanguage.
			l.CSV = new TextAsset("Key,Character,English,German\n00_LOW,,Low,Niedrig\n00_MEDIUM,,Medium,Mittel\nHELLO,,Hello,Hallo\n");
		});
		lang.Initalize();
		// Sets the static instance the localized components use; tests set it back to null when
		// done.
		return Lang.Instance = lang;
	}

	[Fact]
	public void TheOptionSettersWriteThePrefsTheMixerInDecibelsAndTheCameraEffects()
	{
		Host.RegisterScene(61, "TestOptions", () =>
		{
			// Tagged MainCamera so that Camera.main finds it for the post-process checks below.
			var cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.AddComponent<Camera>();
			cam.AddComponent<PostProcessLayer>();
			cam.AddComponent<PostProcessVolume>();
		});
		Host.LoadFirstScene(61);
		var mixer = new AudioMixer();
		MusicManager.Instance = Inactive<MusicManager>(m => m.Mixer = mixer);
		CameraManager.Instance = Inactive<CameraManager>();
		TestLang();
		// Cleared so the volumes and battery mode start unset.
		PlayerPrefs.DeleteAll();
		UIMethods ui = null;
		Host.Build(() =>
		{
			ui = Add<UIMethods>(new GameObject("UIMethods"));
			// Persistent listeners make each slider call its setter when its value changes. That
			// is how the assignments to value below reach the mixer and the prefs.
			ui.MusicSlider = Add<Slider>(new GameObject("Music"), s => s.onValueChanged.AddPersistentListener(ui.SetMusicVolume));
			ui.SFXSlider = Add<Slider>(new GameObject("SFX"), s => s.onValueChanged.AddPersistentListener(ui.SetSFXVolume));
			ui.VoiceSlider = Add<Slider>(new GameObject("Voice"), s => s.onValueChanged.AddPersistentListener(ui.SetVoiceVolume));
			ui.BatterySlider = Add<Slider>(new GameObject("Battery"), s => { s.maxValue = 2; s.wholeNumbers = true; s.onValueChanged.AddPersistentListener(ui.SetBatteryMode); });
			ui.MusicPercent = Add<Text>(new GameObject("MusicPercent"));
			ui.SFXPercent = Add<Text>(new GameObject("SFXPercent"));
			ui.VoicePercent = Add<Text>(new GameObject("VoicePercent"));
			ui.BatteryModeText = Add<Text>(new GameObject("BatteryModeText"));
		});
		Host.Frame();

		// Unset volumes read as 1, 1 and 0.75; the mixer gets 20 log10(100 v) - 40 dB, and -90 dB for silence.
		float music, sfx, voice;
		mixer.GetFloat("VolumeVoice", out voice);
		// Voice 0.75 gives 20 log10(75) - 40 ≈ 37.50 - 40 = -2.50 dB, compared to 3 decimals.
		Assert.Equal(20f * Mathf.Log10(75f) - 40f, voice, 3);
		ui.MusicSlider.value = 0.5f;
		ui.SFXSlider.value = 0f;
		mixer.GetFloat("VolumeMusic", out music);
		mixer.GetFloat("VolumeSFX", out sfx);
		// Music 0.5 gives 20 log10(50) - 40 ≈ -6.02 dB. SFX 0 has no logarithm, so it gets -90 dB,
		// while the prefs keep the raw slider values.
		Assert.Equal(new[] { 20f * Mathf.Log10(50f) - 40f, -90f }, new[] { music, sfx });
		Assert.Equal(new[] { 0.5f, 0f }, new[] { PlayerPrefs.GetFloat("musicvol"), PlayerPrefs.GetFloat("sfxvol") });

		PostProcessLayer layer = Camera.main.GetComponent<PostProcessLayer>();
		Assert.Equal("Low", ui.BatteryModeText.text);
		// Unset battery mode is 0 (Low), with the post-process layer off. Mode 2 turns the layer
		// on with SAO ambient occlusion, and mode 1 keeps the layer but drops the occlusion.
		Assert.False(layer.enabled);
		ui.BatterySlider.value = 2;
		Assert.True(layer.enabled && layer.ambientOcclusion.enabled && layer.ambientOcclusion.mode == AmbientOcclusion.Mode.SAO);
		ui.BatterySlider.value = 1;
		Assert.True(layer.enabled && !layer.ambientOcclusion.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("batterymode"));
		Lang.Instance.NextLanguage();
		// Switching language retranslates the mode text at once: mode 1 shows Mittel from the
		// 00_MEDIUM row.
		Assert.Equal("Mittel", ui.BatteryModeText.text);

		PlayerPrefs.DeleteAll();
		MusicManager.Instance = null; CameraManager.Instance = null; Lang.Instance = null;
	}

	[Fact]
	public void LocalizedUiAndWorldTextsFollowTheLanguage()
	{
		Lang lang = TestLang();
		Text ui = null;
		TextMesh world = null;
		Host.RegisterScene(63, "TestTexts", () =>
		{
			ui = Add<Text>(new GameObject("UiText"), t => t.text = "HELLO");
			Add<UITextLocalize>(ui.gameObject);
			world = Add<TextMesh>(new GameObject("WorldText"), t => t.text = "HELLO");
			Add<TMTextLocalize>(world.gameObject);
		});
		Host.LoadFirstScene(63);
		// One frame lets both localizers replace the key HELLO with its English text.
		Host.Frame();
		Assert.Equal(new[] { "Hello", "Hello" }, new[] { ui.text, world.text });
		lang.NextLanguage();
		Assert.Equal(new[] { "Hallo", "Hallo" }, new[] { ui.text, world.text });
		// LangSettings stores the language's index in Languages, and German is 1.
		Assert.Equal(1, PlayerPrefs.GetInt("LangSettings"));
		PlayerPrefs.DeleteAll();
		Lang.Instance = null;
	}

	static UICanvas TestCanvas(string name, State[] activation, State[] ignore, State[] block, int panels = 1)
	{
		var go = new GameObject(name);
		Add<CanvasScaler>(go);
		// Panels are the canvas object's children, which Shown reads by child index. CanvasScaler
		// brings a Canvas component with it.
		for (int i = 0; i < panels; i++) new GameObject("Panel" + i).transform.SetParent(go.transform);
		return Add<UICanvas>(go, c =>
		{
			c.ActivationStates = activation.ToList();
			c.IgnoreStates = ignore.ToList();
			c.BlockStates = block.ToList();
		});
	}

	static bool Shown(UICanvas c, int panel = 0) { return c.transform.GetChild(panel).gameObject.activeSelf; }

	/// <summary>A scene with a game view and a canvas of the given kind over one panel, woken together.</summary>
	static T CanvasScene<T>(Action<T> set) where T : UICanvas
	{
		T canvas = null;
		// Three tests register scene 69 with their own builder before loading it. Here set runs
		// after the panel exists, so it can reach the panel as child 0.
		Host.RegisterScene(69, "TestCanvas", () =>
		{
			Add<GameView>(new GameObject("GameView"), v => v.Model = Host.Asset<GameModel>("TestModel"));
			var go = new GameObject(typeof(T).Name);
			Add<CanvasScaler>(go);
			new GameObject("Panel", typeof(RectTransform)).transform.SetParent(go.transform);
			canvas = Add(go, set);
		});
		Host.LoadFirstScene(69);
		Host.Frame();
		return canvas;
	}

	[Fact]
	public void ACanvasShownWhileItFadesOutStaysShownInItsFullColour()
	{
		Image image = null;
		UICanvas canvas = CanvasScene<UICanvas>(c =>
		{
			c.ShowTransition = new CanvasTransition { TransitionType = CanvasTransition.TransitionTypeEnum.FADE, Duration = 1f, Easing = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
			c.HideTransition = new CanvasTransition { TransitionType = CanvasTransition.TransitionTypeEnum.FADE, Duration = 1f, Easing = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
			image = Add<Image>(c.transform.GetChild(0).gameObject);
		});
		Host.Run(1.1f);
		// A fade in, then a show without transition, each cutting a fade out short.
		foreach (var type in new[] { CanvasTransition.TransitionTypeEnum.FADE, CanvasTransition.TransitionTypeEnum.NONE })
		{
			canvas.ShowTransition.TransitionType = type;
			canvas.Show();
			Host.Run(1.1f);
			canvas.Hide();
			// 0.5 seconds is halfway through the one-second linear fade out, where Show cuts in.
			// After 1.1 seconds more, the panel must be active and visible with alpha 1.
			Host.Run(0.5f);
			canvas.Show();
			Host.Run(1.1f);
			Assert.True(Shown(canvas) && canvas.IsVisible);
			Assert.Equal(1f, image.color.a, 3);
		}
		UnityEngine.Object.DestroyImmediate(canvas.gameObject);
	}

	[Fact]
	public void AContainerShownOnEnableWithoutDelayShowsOnInputAndHidesAfterIt()
	{
		UIContainerController container = CanvasScene<UIContainerController>(c =>
		{
			c.ActivateOnEnable = c.ActivateOnInput = c.OnlyDelayInFirstLevel = true;
			c.Delay = 1f;
		});
		// Right after the scene's first frame the container is hidden. A Space press and one frame
		// show it, and within 4.1 seconds it hides again.
		Assert.False(container.IsVisible);
		Host.PressKey(KeyCode.Space);
		Host.Frame();
		Assert.True(container.IsVisible);
		Host.Run(4.1f);
		Assert.False(container.IsVisible);
		UnityEngine.Object.DestroyImmediate(container.gameObject);
	}

	[Fact]
	public void ASafeAreaRightUnderItsCanvasFindsIt()
	{
		iPhoneXUIAdjuster adjuster = null;
		// The adjuster sits on the panel, a direct child of the canvas, and must find that canvas.
		UICanvas canvas = CanvasScene<UICanvas>(c => adjuster = Add<iPhoneXUIAdjuster>(c.transform.GetChild(0).gameObject));
		Assert.Same(canvas, adjuster.myCanvas);
		UnityEngine.Object.DestroyImmediate(canvas.gameObject);
	}

	[Fact]
	public void ACanvasShowsInItsStatesStaysInIgnoredOnesHidesInBlockedOnesAndPicksThePanelOfTheInputMode()
	{
		UICanvas options = null, credits = null, fixedCanvas = null;
		Host.RegisterScene(62, "TestCanvasStates", () =>
		{
			Add<GameView>(new GameObject("GameView"), v => v.Model = Host.Asset<GameModel>("TestModel"));
			// options shows in OPTIONS_SCREEN and ignores CONFIRM_MAINMENU. credits lists
			// CREDITS_SCREEN both to show and to block. fixed ignores every state. Of options'
			// three panels, only panel 0 starts active.
			options = TestCanvas("Options", new[] { State.OPTIONS_SCREEN }, new[] { State.CONFIRM_MAINMENU }, new State[0], 3);
			credits = TestCanvas("Credits", new[] { State.OPTIONS_SCREEN, State.CREDITS_SCREEN }, new State[0], new[] { State.CREDITS_SCREEN });
			fixedCanvas = TestCanvas("Fixed", new[] { State.OPTIONS_SCREEN }, new State[0], new State[0]);
			fixedCanvas.IgnoreAllStates = true;
			options.transform.GetChild(1).gameObject.SetActive(false);
			options.transform.GetChild(2).gameObject.SetActive(false);
		});
		Host.LoadFirstScene(62);
		PlayerPrefs.DeleteAll();
		Host.Frame();
		// Before any state is set, only fixed, which ignores states, shows its panel.
		Assert.Equal(new[] { false, false, true }, new[] { Shown(options), Shown(credits), Shown(fixedCanvas) });

		GameView.Instance.SetGameState("test", State.OPTIONS_SCREEN);
		Assert.Equal(new[] { true, true }, new[] { Shown(options), Shown(credits) });
		GameView.Instance.SetGameState("test", State.CONFIRM_MAINMENU);
		// options ignores CONFIRM_MAINMENU and stays shown, while credits, which does not list it,
		// hides.
		Assert.Equal(new[] { true, false }, new[] { Shown(options), Shown(credits) });
		GameView.Instance.SetGameState("test", State.OPTIONS_SCREEN);
		GameView.Instance.SetGameState("test", State.CREDITS_SCREEN);
		// Blocking wins over activation, so credits stays hidden in CREDITS_SCREEN. options, not
		// listing that state, hides, and fixed still shows.
		Assert.Equal(new[] { false, false, true }, new[] { Shown(options), Shown(credits), Shown(fixedCanvas) });
		credits.Show();
		// An explicit Show is refused while the state is blocked.
		Assert.False(Shown(credits));

		GameView.Instance.SetGameState("test", State.OPTIONS_SCREEN);
		// OnSettingsChanged makes options reread inputmode and show the panel with that index: 2
		// shows panel 2 alone, and 1 shows panel 1 alone.
		PlayerPrefs.SetInt("inputmode", 2);
		UIMethods.OnSettingsChanged();
		Assert.Equal(new[] { false, false, true }, new[] { Shown(options, 0), Shown(options, 1), Shown(options, 2) });
		PlayerPrefs.SetInt("inputmode", 1);
		UIMethods.OnSettingsChanged();
		Assert.Equal(new[] { false, true, false }, new[] { Shown(options, 0), Shown(options, 1), Shown(options, 2) });

		PlayerPrefs.DeleteAll();
		foreach (UICanvas c in new[] { options, credits, fixedCanvas }) UnityEngine.Object.DestroyImmediate(c.gameObject);
	}
}
