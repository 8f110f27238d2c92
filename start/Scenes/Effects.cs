// The display behaviours in their scenes: the splash's incompatibility notice, the title figure and gyro camera
// control of "00_START", the main menu's clock and readouts, the loading fill, the credits scroll, the level start's
// progress line, the HUD's safe area, the screen fader, level 1's effects branch west of Node_EffectGate (the
// orbiting camera, props and markers, the player's node visualisation) and the additive flashback scene (10).
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Kino;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

static partial class Scenes
{
	/// <summary>Splash: the notice for devices that are not supported (hidden at start) with its try-anyway button; its
	/// texts are plain, as the text table (Lang) comes with the start scene.</summary>
	static void BuildSplashEffects()
	{
		RectTransform notice = Build.Ui("IncompatibleNotice", null);
		notice.gameObject.Add<DisableOnAndroid>();
		Build.Text(notice, "IncompatibleText", "This device is not supported.");
		Button tryAnyway = Build.Button(notice, "TryAnywayButton", null);
		Build.Text(tryAnyway.transform, "TryAnywayLabel", "Try anyway");
		tryAnyway.onClick.AddPersistentListener(tryAnyway.gameObject.Add<TryAnyway>().LoadStartScene);
	}

	/// <summary>"00_START": the breathing title figure, the gyro control of the live camera, the VR pivot and the
	/// compatibility flag; the main camera gets the digital glitch that GlitchController drives.</summary>
	static void BuildStartEffects(GameObject mainCamera)
	{
		mainCamera.Add<DigitalGlitch>();
		GameObject figure = Build.Go("TitleFigure");
		Build.Go("FigureRig", figure.transform).Add<Animator>();
		Transform spine = Build.Go("Spine", figure.transform, new Vector3(0f, 1f, 0f)).transform;
		figure.Add<StartScreenPlayer>(p =>
		{
			p.Spine = spine;
			p.Head = Build.Go("Head", spine, new Vector3(0f, 0.6f, 0f)).transform;
			p.HandL = Build.Go("HandL", spine, new Vector3(-0.5f, 0f, 0f)).transform;
			p.HandR = Build.Go("HandR", spine, new Vector3(0.5f, 0f, 0f)).transform;
			p.FootL = Build.Go("FootL", figure.transform, new Vector3(-0.2f, 0f, 0f)).transform;
			p.FootR = Build.Go("FootR", figure.transform, new Vector3(0.2f, 0f, 0f)).transform;
			p.Amplitude = new Vector3(0.01f, 0.03f, 0.01f);
			p.Frequency = new Vector3(1f, 1.5f, 1f);
		});
		Build.Go("GyroControl").Add<GyroControl>();
		Build.Go("VRPivot").Add<iPadVR>(v => v.ZoomEasing = Build.Linear());
		Build.Go("CompatibilitySaver").Add<CompatibilitySaver>();
	}

	static Transform PanelOf(string canvas) { return GameObject.Find(canvas).transform.GetChild(0); }

	static partial void BuildEffectCanvases()
	{
		Transform menu = PanelOf("Canvas_MainMenu");
		Transform clock = Build.Ui("Clock", menu);
		clock.gameObject.Add<DigitalClockController>(c =>
		{
			c.Hours = Build.Text(clock, "ClockHours", "");
			c.Minutes = Build.Text(clock, "ClockMinutes", "");
			c.Warning = Build.Text(clock, "ClockWarning", "FX_CLOCK_WARNING", true);
			c.BlinkIntervall = 0.5f;
		});
		for (int i = 1; i <= 3; i++) Build.Text(menu, "DataValue" + i, "").gameObject.Add<RandomUIString>();
		UILineRenderer wave = Build.Ui("WaveForm", menu).gameObject.Add<UILineRenderer>();
		wave.gameObject.Add<RandomUIWaveForm>(w => { w.Line = wave; w.Animated = true; });
		Build.Image(menu, "RecordDot", Color.red).gameObject.Add<UIImageBlinker>(b => b.Speed = 3f);
		Build.Text(menu, "RecordLabel", "FX_REC", true).gameObject.Add<UITextBlinker>(b => { b.Speed = 3f; b.Offset = 0.2f; });
		Build.Ui("ScanLines", menu).gameObject.Add<RawImage>().gameObject.Add<RawImageOffsetAnimation>(a => a.AnimationSpeed = new Vector2(0f, 0.002f));
		Build.Ui("ParallaxLayer", menu).gameObject.Add<GyroParallax>(g => g.Dir = Vector2.one);

		Image fill = Build.Image(PanelOf("Canvas_Loading"), "FakeFill");
		fill.gameObject.Add<FakeFillAnimation>(f => { f.FillImage = fill; f.FillText = Build.Text(fill.transform, "FakeFillText", ""); f.FillDuration = 2f; f.FillEasing = Build.Linear(); });

		Scrollbar scroll = Build.Ui("CreditsScrollbar", PanelOf("Canvas_Credits")).gameObject.Add<Scrollbar>();
		scroll.gameObject.Add<AutoScroll>(a => { a.VerticalScrollbar = scroll; a.ScrollSpeed = 0.05f; });

		GameObject levelStart = GameObject.Find("Canvas_LevelStart");
		Build.Ui("ProgressLine", levelStart.transform.GetChild(0)).gameObject.Add<UILineRenderer>()
			.gameObject.Add<RandomUILinePathFinder>(r => r.ParentCanvas = levelStart.GetComponent<Canvas>());

		Build.Ui("HudSafeArea", PanelOf("Canvas_HUD")).gameObject.Add<iPhoneXUIAdjuster>();

		RectTransform fader = Build.Ui("Canvas_ScreenFade", null);
		fader.gameObject.Add<Canvas>();
		fader.gameObject.Add<ScreenFadeController>(s =>
		{
			s.Fader = Build.Image(fader, "Fader", new Color(0f, 0f, 0f, 0f));
			s.FadeToBlackEasing = Build.Linear();
			s.FadeToGameEasing = Build.Linear();
		});
	}

	/// <summary>
	/// Level 1's effects branch: west of Node_EffectGate, Node_Effects with the props around it, and west of that the
	/// dead end Node_Orbit, whose camera orbits the node as the device tilts. The player shows its next nodes (node
	/// visualisation pref) and maps its velocity into its animator; sentinels from the enemies' part get their path lines.
	/// </summary>
	static partial void BuildLevelEffects(Level l)
	{
		NodeView effects = l.Add("Node_Effects", l.EffectGate, Level.West);
		NodeView orbit = l.Add("Node_Orbit", effects, Level.West);
		GameObject orbitCam = l.AddCamera("VCam_Orbit", orbit.transform, new Vector3(0f, 10f, -8f), false);
		orbitCam.Add<GyroOrbit>();
		orbit.gameObject.Add<CameraChangeNodeEffect>(e => { e.NewCamera = orbitCam; e.RevertToOriginalCam = true; });
		Vector3 at = effects.transform.position;

		GameObject player = l.Player.gameObject;
		player.Add<AnimatorParameterMapper>();
		VizLines(player).Add<NodeMovementVisualizer>(v => { v.MyActor = l.Player; v.NodeVizPrefab = Content.NodeVizPrefab; });
		foreach (SentinelView sentinel in l.Root.GetComponentsInChildren<SentinelView>(true))
			if (sentinel.GetComponentInChildren<SentinelMovementVisualizer>(true) == null)
				VizLines(Build.Go("SentinelViz", sentinel.transform)).Add<SentinelMovementVisualizer>(v => { v.MyActor = sentinel; v.NodeVizPrefab = Content.NodeVizPrefab; });

		Transform props = Build.Go("EffectProps", l.Root, at).transform;
		Build.Go("HoverDrone", props, new Vector3(0f, 1.5f, 2f)).Add<HoverEffect>();
		Build.Go("Fan", props, new Vector3(2f, 3f, 2f)).Add<RotateMeByAxis>(r => { r.rotateY = true; r.speed = 1f; });
		Renderer belt = Build.Go("Conveyor", props, new Vector3(0f, 0f, 3f)).Add<MeshRenderer>(r => r.sharedMaterial = Build.Mat("Conveyor"));
		belt.gameObject.Add<OffsetAnimation>(o => o.AnimationSpeed = new Vector2(0.5f, 0f));
		Build.Go("VisionCone", props, new Vector3(-2f, 0f, 2f)).Add<MeshRenderer>(r => r.sharedMaterial = Build.Mat("Cone")).gameObject.Add<CutOffOnStart>();
		Build.Go("DateBoard", props, new Vector3(-2f, 2f, 3f)).Add<TextMesh>().gameObject.Add<DynamicDateTextMesh>();
		Sprite(props, "Footprints").gameObject.Add<AutoFadeOut>(a => { a.Renderer = a.GetComponent<SpriteRenderer>(); a.Duration = 2f; a.Easing = Build.Linear(); });

		GameObject closed = Build.Go("ClosedSign", props, new Vector3(2f, 2f, 3f));
		closed.Add<ClosedBlinkController>(c => c.Sprites = new[] { Sprite(closed.transform, "ClosedA"), Sprite(closed.transform, "ClosedB") });
		GameObject marker = Build.Go("Marker", props, new Vector3(0f, 0.1f, 0f));
		for (int i = 0; i < 3; i++) Sprite(marker.transform, "Ring" + i);
		marker.Add<LocalWorldMarker>(m => { m.Easing = Build.Linear(); m.Rotation = Vector3.forward; });
		Build.Go("Cable", props).Add<StaticRope>(r =>
		{
			r.StartPoint = Build.Go("CableStart", props, new Vector3(-3f, 3f, 4f)).transform;
			r.EndPoint = Build.Go("CableEnd", props, new Vector3(3f, 3f, 4f)).transform;
			r.InterpolatePoints = new List<Transform> { Build.Go("CableSag", props, new Vector3(0f, 2f, 4f)).transform };
			r.InterpolationSmoothness = 4;
			r.TubeRadius = 0.05f;
			r.StaticRopeMaterial = Build.Mat("Cable");
		});

		GameObject sign = Build.Go("MaintenanceSign", props, new Vector3(1f, 2f, 1f));
		sign.Add<Canvas>(c => c.renderMode = RenderMode.WorldSpace);
		Build.Image(sign.transform, "SignBackground");
		Build.Text(sign.transform, "SignText", "FX_SIGN", true);
		sign.Add<CanvasDistanceFader>();

		GameObject hologram = Build.Go("Hologram", Build.Go("HologramAnchor", props).transform);
		Build.Go("HologramVisual", hologram.transform).SetActive(false);
		hologram.Add<HologramActivator>(h => h.MyDialogues = new System.Collections.Generic.List<DialogueView> { Content.RadioDialogue });

		GameObject wall = Build.Go("DistanceFadeWall", props, new Vector3(0f, 0f, 5f));
		Build.Go("WallMesh", wall.transform).Add<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("Custom/DistanceAlpha")) { name = "DistanceWall" });
		wall.Add<SharedDistanceShaderPlayerData>();

		var hum = Host.Asset<AnimationStateSoundPlayer>("GeneratorHum", s => s.PossibleSounds = new[] { Build.Silent("GeneratorHum", 2f) });
		Build.Go("Generator", props, new Vector3(-3f, 0f, 0f)).Add<Animator>(a => a.runtimeAnimatorController = new RuntimeAnimatorController { name = "GeneratorAnimator" }.AddState("Running", null, hum));
	}

	/// <summary>The two line renderers that a node visualizer on the object draws with, as its children.</summary>
	static GameObject VizLines(GameObject viz)
	{
		Build.Go("NodeVizLineA", viz.transform).Add<LineRenderer>();
		Build.Go("NodeVizLineB", viz.transform).Add<LineRenderer>();
		return viz;
	}

	internal static SpriteRenderer Sprite(Transform parent, string name) { return Build.Go(name, parent).Add<SpriteRenderer>(s => { s.sprite = Build.BlankSprite; s.sharedMaterial = Build.Mat("Sprite"); }); }
}

/// <summary>
/// Build index 10, the flashback that solving all secrets loads over the level: under StoryGlitch (its two music
/// tracks) the camera with the analog glitch, the game and real-life images that GlitchImageBlend blends by glitches,
/// the logo (shown at the end when not loaded over another scene) and the glitch sound. StoryGlitch destroys it all
/// after its LifeTime.
/// </summary>
public static class Flashback
{
	public const int BuildIndex = 10;
	public const string Name = "10_Flashback";

	public static void BuildScene()
	{
		GameObject root = Build.Go("StoryGlitch");
		root.Add<AudioSource>(a => { a.clip = Build.Silent("FlashbackMusic", 30f); a.loop = true; });
		root.Add<AudioSource>(a => { a.clip = Build.Silent("FlashbackOutro", 30f); a.playOnAwake = false; a.volume = 0f; });
		root.Add<StoryGlitch>(s => s.CrossFadeDuration = 2f);
		GameObject cam = Build.Go("FlashbackCamera", root.transform, new Vector3(0f, 0f, -10f));
		cam.Add<Camera>();
		cam.Add<AudioListener>();
		AnalogGlitch analog = cam.Add<AnalogGlitch>(g => g.enabled = false);
		GameObject logo = Scenes.Sprite(root.transform, "Logo").gameObject;
		for (int i = 0; i < 3; i++) Scenes.Sprite(logo.transform, "LogoGlitch" + i);
		logo.Add<SpriteGlitch>(g =>
		{
			g.AutoStart = true;
			g.MinIntervall = 0.2f; g.MaxIntervall = 1f; g.MinDuration = 0.1f; g.MaxDuration = 0.3f;
			g.MinHorizontalShift = -0.1f; g.MaxHorizontalShift = 0.1f; g.MinColorShift = -0.2f; g.MaxColorShift = 0.2f; g.MinAlpha = 0.3f; g.MaxAlpha = 0.8f;
		});
		logo.SetActive(false);
		GameObject blend = Build.Go("GlitchBlend", root.transform);
		blend.Add<AudioSource>(a => { a.clip = Build.Silent("GlitchNoise", 3f); a.playOnAwake = false; });
		blend.Add<GlitchImageBlend>(b =>
		{
			b.GameImage = Scenes.Sprite(root.transform, "GameImage");
			b.RLImage = Scenes.Sprite(root.transform, "RLImage");
			b.RLImage.transform.localPosition = new Vector3(0f, 0f, -1f);
			b.Glitcher = analog;
			b.Logo = logo;
			b.NumberOfGlitches = 3;
			b.MinIntervall = 0.5f; b.MaxIntervall = 1.5f; b.MinDuration = 0.2f; b.MaxDuration = 0.6f;
		});
		GameObject sound = Build.Go("GlitchSound", root.transform);
		sound.Add<AudioSource>(a => { a.clip = Build.Silent("GlitchHit", 1f); a.playOnAwake = false; });
		sound.Add<GlitchController>();
	}
}
