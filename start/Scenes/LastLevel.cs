// The end of the game in level 6 and its canvases. From Node_Start: north Node_Terminal, whose AutoTerminalNodeEffect
// uses the end-game terminal; west Node_Billboard under the billboard, then Node_Outro (LevelOutroNodeEffect); south
// Node_Pulse and Node_Explode (ShutDownLibriaNodeEffect) by the data centre; south of Node_Path Node_GameWon. The outro
// animator (off until the end) plays Outro, whose clip switches the billboard to its real text and ends at the credits.
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	static partial void BuildLastLevel(Level level)
	{
		Content.EndObjects.Clear();
		Content.BillboardAnimators.Clear();

		GameObject billboard = BuildBillboard(level, level.Add("Node_Billboard", level.Start, Level.West));
		Animator outro = BuildOutro(level, billboard.name);
		GameObject endCamera = level.AddCamera("VCam_End", level.Start.transform, new Vector3(0f, 10f, 14f), false);

		GameObject terminal = Build.Go("EndTerminal", level.Root, new Vector3(0f, 0f, 6f));
		GameObject lights = Build.Go("EndLights", level.Root, new Vector3(0f, 6f, 6f));
		lights.Add<Light>();
		lights.SetActive(false);
		Content.EndObjects.Add(lights);
		TerminalView end = terminal.Add<TerminalView>(t =>
		{
			t.Model = Content.EndTerminalModel;
			t.SingleUseTerminal = true;
			t.IsGameEndTerminal = true;
			t.StoryToShow = Content.EndStory;
			t.AnimatorToActivate = outro;
			t.VirtualCameraToShow = endCamera;
			t.ThingsToEnable = new List<GameObject> { lights };
		});
		level.Add("Node_Terminal", level.Start, Level.North).gameObject.Add<AutoTerminalNodeEffect>(e => e.TerminalToActivate = end);
		level.Add("Node_Outro", level.Nodes["Node_Billboard"], Level.West).gameObject.Add<LevelOutroNodeEffect>(e => { e.NewCamera = endCamera; e.AnimatorToActivate = outro; });

		BuildDataCenter(level);
		level.Add("Node_GameWon", level.Nodes["Node_Path"], Level.South).gameObject.Add<GameWonNodeEffect>();
	}

	/// <summary>The outro: an animator, off until the end, whose Outro clip reveals the billboard at 2 s and shows the
	/// end credits at 8 s through its relais.</summary>
	static Animator BuildOutro(Level l, string billboard)
	{
		var clip = new AnimationClip { name = "Outro", length = 8f };
		clip.AddEvent(new AnimationEvent { time = 2f, functionName = "SwitchAd", stringParameter = billboard });
		clip.AddEvent(new AnimationEvent { time = 8f, functionName = "ShowEndCredits" });
		Animator animator = Build.Go("Outro", l.Root).Add<Animator>(a => { a.runtimeAnimatorController = new RuntimeAnimatorController { name = "OutroAnimator" }.AddState("Outro", clip); a.enabled = false; });
		animator.gameObject.Add<OutroAnimationEventRelais>(r => r.myAnimator = animator);
		return animator;
	}

	/// <summary>A billboard north of its node: a distorting screen with its localized text, and a trigger around the node
	/// that plays the screen's near animation.</summary>
	static GameObject BuildBillboard(Level l, NodeView node)
	{
		GameObject billboard = Build.Go("Billboard", l.Root, node.transform.position + new Vector3(0f, 0f, 2f));
		billboard.Add<MeshRenderer>(r => r.material = Build.Mat("Billboard").With("_DistortFactor", 0f));
		billboard.Add<AdDistortion>(d => { d.EaseIn = Build.Linear(); d.EaseOut = Build.Linear(); });
		billboard.Add<BoxCollider>(c => { c.isTrigger = true; c.size = new Vector3(3f, 3f, 6f); });
		var controller = new RuntimeAnimatorController { name = "BillboardAnimator" }.AddState("Idle").AddState("Near")
			.AddParameter("isNear", AnimatorControllerParameterType.Bool).AddTransition("Idle", "Near", "isNear").AddTransition("Near", "Idle", "isNear", false);
		Animator screen = Build.Go("BillboardScreen", billboard.transform).Add<Animator>(a => { a.runtimeAnimatorController = controller; a.enabled = false; });
		Content.BillboardAnimators.Add(screen);
		billboard.Add<AdController>(a =>
		{
			a.Animators = new List<Animator> { screen };
			a.TextContent = Build.Text(Build.Go("BillboardCanvas", billboard.transform).Add<Canvas>().transform, "BillboardText", "");
			a.NormalKey = "OUTRO_AD_NORMAL";
			a.RevealedKey = "OUTRO_AD_REVEALED";
		});
		return billboard;
	}

	/// <summary>Node_Pulse makes the data centre pulse and switches to its camera, Node_Explode blows it up, after which
	/// the camera on the dark data centre takes over.</summary>
	static void BuildDataCenter(Level l)
	{
		GameObject center = Build.Go("DataCenter", l.Root, new Vector3(6f, 0f, -6f));
		MeshRenderer core = Build.Go("DataCenterCore", center.transform).Add<MeshRenderer>(r => r.material = Build.Mat("DataCenter").With("_EmissionColor", Content.DataCenterGlow));
		ParticleSystem sparks = Build.Go("ShutDownSparks", center.transform).Add<ParticleSystem>(p => { p.settings.playOnAwake = false; p.settings.loop = false; p.settings.duration = 1f; });
		center.Add<AudioSource>(a => a.playOnAwake = false);
		Content.DataCenter = center.Add<DataCenterController>(d =>
		{
			d.MainDataCenters = new[] { core };
			d.PulseEasing = Build.Linear();
			d.StartParticles = new[] { sparks };
			d.PulseSound = Build.Silent("DataCenterPulse", 1f);
			d.ShutDownSound = Build.Silent("DataCenterShutDown", 2f);
			d.OffColor = Color.black;
			d.CameraOnShutDownStart = l.AddCamera("VCam_DataCenter", center.transform, new Vector3(-6f, 8f, -10f), false);
			d.CameraOnShutDownFinished = l.AddCamera("VCam_DataCenterDown", center.transform, new Vector3(0f, 14f, -4f), false);
		});
		NodeView pulse = l.Add("Node_Pulse", l.Start, Level.South);
		pulse.gameObject.Add<ShutDownLibriaNodeEffect>(e => { e.DataCenter = Content.DataCenter; e.PulseOnly = true; e.ChangeCam = true; });
		l.Add("Node_Explode", pulse, Level.South).gameObject.Add<ShutDownLibriaNodeEffect>(e => e.DataCenter = Content.DataCenter);
	}

	static partial void BuildOutroCanvases()
	{
		Build.Canvas("Canvas_LevelOutro", State.LEVEL_OUTRO_SCREEN);
		Transform credits = Build.Canvas("Canvas_EndCredits", State.ENDCREDITS_SCREEN).Panel();
		Build.Text(credits, "EndCreditsTitle", "OUTRO_ENDCREDITS", true);
		Build.Text(credits, "EndCreditsText", "OUTRO_ENDCREDITS_TEXT", true);
		Build.Button(credits, "EndCreditsMenuButton", UI.ReallyGoToMainMenu, "OUTRO_MAINMENU");
		Transform won = Build.Canvas("Canvas_GameWon", State.GAMEWON_SCREEN).Panel();
		Build.Text(won, "GameWonTitle", "OUTRO_GAMEWON", true);
		Build.Button(won, "GameWonMenuButton", UI.ReallyGoToMainMenu, "OUTRO_MAINMENU");
	}
}
