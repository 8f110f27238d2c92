// The levels' assets: a LevelModel per level scene (build indices 1-6, in build order, as LevelManager lists them),
// the node and player models with the prefabs they instantiate, level 1's intro story and the music states; and the
// host's prints of what a level shows (loading progress, music and low-pass filter, live camera) and the drag command.
using System;
using System.Collections.Generic;
using Evdarel;
using Evdarel.CameraManagement;
using UnityEngine;

static partial class Content
{
	public static NodeModel NodeModel;
	public static PlayerModel PlayerModel;
	/// <summary>Level 1's intro story, shown by the intro clip's ShowStory event (text key STORY_INTRO_1).</summary>
	public static StoryView IntroStory;
	public static readonly List<MusicState> MusicStates = new List<MusicState>();

	static partial void CreateLevels()
	{
		for (int i = 1; i <= 6; i++)
		{
			int index = i;
			Levels.Add(Host.Asset<LevelModel>("LevelModel_" + index, m =>
			{
				m.UnityScene = Build.Scene(index, Scenes.LevelScene(index));
				m.LevelName = "LEVEL_" + index + "_NAME";
				m.LoadingText = "LEVEL_" + index + "_LOADING";
				m.LevelMusic = Build.Silent("Level" + index + "Music", 180f);
				m.OutroMusic = Build.Silent("Level" + index + "Outro", 30f);
			}));
		}
		IntroStory = Host.Asset<StoryView>("Story_Intro_1");

		NodeModel = Host.Asset<NodeModel>("NodeModel_Default", m =>
		{
			m.LineMaterial = Build.Mat("NodeLine");
			m.Undiscovered = new Color(0.4f, 0.4f, 0.4f, 1f);
			m.Discovered = new Color(0f, 0.8f, 1f, 1f);
		});
		PlayerModel = Host.Asset<PlayerModel>("PlayerModel", m =>
		{
			m.NodeMoveSpeed = 4f;
			m.NodeRunSpeed = 8f;
			m.NodeMoveEasing = m.NodeClimbMoveEasingHorizontal = m.NodeClimbMoveEasingUp = m.NodeClimbMoveEasingDown = Build.Linear();
			m.NodeDefaultJumpEasing = m.NodeDefaultRollEasing = m.ClimbUpToStandEasing = m.StandToClimbDownEasing = Build.Linear();
			m.FadeEasing = m.GrapplingHookPullToEasing = Build.Linear();
			m.FadeDuration = 0.5f;
			m.RayCastMask = 1 << Scenes.NodeLayer | 1 << 10;
			m.EffectCanvas = EffectCanvas();
		});
		Host.RegisterResource("RangeViz", Build.Prefab("RangeViz", range =>
		{
			range.gameObject.Add<MeshRenderer>(r => r.material = Build.Mat("RangeViz"));
			range.gameObject.Add<SphereCollider>(c => c.isTrigger = true);
			range.gameObject.Add<RangeDetector>();
		}));

		Mixer.SetFloat("lowPassCutOff", 22000f);
		Mixer.SetFloat("lowPassResonance", 1f);
		MusicStates.Add(new MusicState { ActivateState = new List<GameController.State> { GameController.State.MAINMENU_SCREEN, GameController.State.LEVELSTART_SCREEN, GameController.State.GAME_SCREEN, GameController.State.SNEAKPEEK_STATE }, LowPassCutoff = 22000f, LowPassResonance = 1f });
		MusicStates.Add(new MusicState { ActivateState = new List<GameController.State> { GameController.State.PAUSE_SCREEN, GameController.State.OPTIONS_SCREEN, GameController.State.ABILITY_SCREEN }, LowPassCutoff = 800f, LowPassResonance = 3f });
		MusicStates.Add(new MusicState { ActivateState = new List<GameController.State> { GameController.State.LOADING, GameController.State.LOADED_CONFIRM }, LowPassCutoff = 2500f, LowPassResonance = 1.5f });

		Frames.OnFrame += WatchLevel;
		AnimationEventRelais.OnStory += (story, stash) => Console.WriteLine("intro story: " + story.name);
		CameraManager.OnCameraChanged += c => Console.WriteLine("camera: " + CameraManager.Instance.CurrentCamera.name);
		Program.Extra["drag"] = cmd => Touches.Drag(new Vector2(Program.Number(cmd[1]), Program.Number(cmd[2])),
			new Vector2(Program.Number(cmd[3]), Program.Number(cmd[4])), cmd.Length > 5 ? Program.Number(cmd[5]) : 1f);
	}

	/// <summary>The timer canvas over an actor (ActorView reads the fill image at child 1, child 0).</summary>
	static GameObject EffectCanvas()
	{
		return Build.Prefab("EffectCanvas", canvas =>
		{
			Build.Ui("Frame", canvas);
			Build.Image(Build.Ui("Timer", canvas), "TimerFill");
		});
	}

	static float shownProgress = -1f, shownCutoff = -1f;
	static AudioClip shownMusic;

	/// <summary>Prints the loading screen's progress, the music the MusicManager starts and each low-pass setting it reaches.</summary>
	static void WatchLevel()
	{
		LoadingScreenController loading = Scenes.Loading;
		if (loading != null && loading.loadingSlider.value != shownProgress)
		{
			shownProgress = loading.loadingSlider.value;
			if (GameView.Instance.CurrentState == GameController.State.LOADING || GameView.Instance.CurrentState == GameController.State.LOADED_CONFIRM) Console.WriteLine("loading: " + Mathf.RoundToInt(shownProgress * 100f) + "%");
		}
		MusicManager music = MusicManager.Instance;
		if (music == null) return;
		if (music.LevelTrack.isPlaying && music.LevelTrack.clip != shownMusic)
		{
			shownMusic = music.LevelTrack.clip;
			Console.WriteLine("music: " + shownMusic.name);
		}
		Mixer.GetFloat("lowPassCutOff", out float cutoff);
		MusicState reached = MusicStates.Find(s => s.LowPassCutoff == cutoff);
		if (reached != null && cutoff != shownCutoff)
		{
			shownCutoff = cutoff;
			Mixer.GetFloat("lowPassResonance", out float resonance);
			Console.WriteLine("low-pass: " + cutoff + " Hz, resonance " + resonance.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
