// Build index 8, "00_START": the objects that live for the whole run (under Singletons, kept across loads)
// and the menu's camera.
using Cinemachine;
using Evdarel;
using Evdarel.CameraManagement;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

static partial class Scenes
{
	/// <summary>
	/// The GameView built under Singletons, set each time BuildStart runs.
	/// </summary>
	public static GameView GameView;

	static void BuildStart()
	{
		GameObject singletons = Build.Go("Singletons");
		singletons.Add<Singletons>();
		Transform s = singletons.transform;

		GameObject cam = Build.Go("Main Camera", s, new Vector3(0, 10, -10));
		// The tag lets Unity's Camera.main find this camera.
		cam.tag = "MainCamera";
		cam.Add<Camera>();
		cam.Add<AudioListener>();
		cam.Add<PostProcessLayer>();
		cam.Add<PostProcessVolume>();
		// The brain moves this camera to follow whichever Cinemachine virtual camera is live, such
		// as the one under VCam_Menu.
		cam.Add<CinemachineBrain>();
		BuildStartEffects(cam);

		Build.Go("Lang", s).Add<Lang>(l => l.Languages = new[] { SystemLanguage.English, SystemLanguage.German });
		Build.Go("SFXManager", s).Add<SFXManager>(m =>
		{
			m.Mixer = Content.Mixer;
			m.CheckpointReachedSound = Build.Silent("CheckpointReached");
			m.LevelFinishedSound = Build.Silent("LevelFinished");
			m.ConfirmPositiv = Build.Silent("ConfirmPositiv", 0.2f);
			m.ConfirmNeutral = Build.Silent("ConfirmNeutral", 0.2f);
			m.AbortNegativ = Build.Silent("AbortNegativ", 0.2f);
		});
		GameObject music = Build.Go("MusicManager", s);
		// The level track loops and plays into the first mixer group matching "Music"; indexing
		// [0] throws if Content.Mixer has no such group.
		AudioSource levelTrack = music.Add<AudioSource>(a => { a.loop = true; a.playOnAwake = false; a.outputAudioMixerGroup = Content.Mixer.FindMatchingGroups("Music")[0]; });
		// Built after levelTrack so it can reuse that group; unlike the level track it does not
		// loop.
		AudioSource outroTrack = music.Add<AudioSource>(a => { a.playOnAwake = false; a.outputAudioMixerGroup = levelTrack.outputAudioMixerGroup; });
		music.Add<MusicManager>(m =>
		{
			m.Mixer = Content.Mixer;
			m.MenuMusic = Build.Silent("MenuMusic", 120f);
			m.MusicStates = Content.MusicStates;
			m.LevelTrack = levelTrack;
			m.OutroTrack = outroTrack;
		});
		Build.Go("LevelManager", s).Add<LevelManager>(m => m.levels = Content.Levels);
		Build.Go("ActorManager", s).Add<ActorManager>();
		Build.Go("NodeManager", s).Add<NodeManager>();
		Build.Go("LevelStatisticsManager", s).Add<LevelStatisticsManager>();
		Build.Go("LevelLoader", s).Add<LevelLoader>();
		Build.Go("DebugManager", s).Add<DebugManager>();
		Build.Go("CameraManager", s).Add<CameraManager>();
		Build.Go("HardwareBackButton", s).Add<HardwareBackButtonController>();
		Build.Go("SwipeDetection", s).Add<SwipeDetection>();
		// Stored statically so other builders can reach the GameView without searching for it.
		GameView = Build.Go("GameView", s).Add<GameView>(v => v.Model = Content.GameModel);
		BuildStartCheats(s);

		// Parent null puts the menu camera outside Singletons, at the scene root.
		GameObject menuCam = Build.Go("VCam_Menu", null, new Vector3(0, 5, -12));
		// Flagged as the initial camera, so it is the first one used when the menu opens.
		menuCam.Add<VirtualCamera>(v => v.IsInitalCamera = true);
		Build.Go("CM vcam Menu", menuCam.transform).Add<CinemachineVirtualCamera>();
	}
}
