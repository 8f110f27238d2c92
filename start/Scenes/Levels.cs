// The level scenes, build indices 1-6. Each has its player on its start node, its cameras, the intro (an Animator
// playing IntroCamPos, whose clip sends ShowStory and SwitchToCamera to AnimationEventRelais) and a node graph that
// ends at a LevelFinishedNodeEffect. Level 1 is the demo level: a hub with gates that the other areas branch from
// (through the partial methods below) and a corridor of node effects; levels 2-6 share one tiny layout.
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Evdarel;
using Evdarel.CameraManagement;
using UnityEngine;
using State = Evdarel.GameController.State;

/// <summary>
/// A level scene being built, handed to the areas that add their parts to it: its root, player, cameras, intro and
/// nodes. Nodes lie on a grid of Step units in the x-z plane; the game camera looks along +z, so a swipe right goes
/// to +x (East) and a swipe up to +z (North). The gates are nodes whose other three directions are free.
/// </summary>
public class Level
{
	public const float Step = 4f;
	public static readonly Vector3 North = new Vector3(0f, 0f, Step), South = new Vector3(0f, 0f, -Step), East = new Vector3(Step, 0f, 0f), West = new Vector3(-Step, 0f, 0f);

	public readonly int Index;
	/// <summary>The root object "Level": nodes, cameras and actors go under it.</summary>
	public readonly Transform Root;
	public readonly Dictionary<string, NodeView> Nodes = new Dictionary<string, NodeView>();
	public NodeView Start, Finish;
	public PlayerView Player;
	/// <summary>The camera of play (VCam_Game), which follows the player; the intro ends on it.</summary>
	public GameObject GameCamera;
	public AnimationEventRelais Intro;
	/// <summary>The story the intro shows (level 1: Content.IntroStory); set it to change or drop it.</summary>
	public StoryView IntroStory;
	/// <summary>Level 1's gates: enemies branch west of the hub, pickups east, the story north, effects west of Node_Down.</summary>
	public NodeView EnemyGate, PickupGate, StoryGate, EffectGate;

	public Level(int index)
	{
		Index = index;
		Root = Build.Go("Level").transform;
	}

	/// <summary>A node at a world position (under parent, else the root), connected both ways to the node it comes from.</summary>
	public NodeView Node(string name, Vector3 position, NodeView from = null, Transform parent = null)
	{
		GameObject go = Build.Go(name, parent ?? Root);
		go.transform.position = position;
		go.layer = Scenes.NodeLayer;
		go.Add<SphereCollider>(c => c.radius = 0.8f);
		NodeView node = go.Add<NodeView>(n => { n.Model = Content.NodeModel; n.myTransform = go.transform; n.ConnectedNodes = new List<NodeView>(); });
		if (from != null) from.ConnectedNodes.Add(node);
		Nodes[name] = node;
		return node;
	}

	/// <summary>A node one step from another in a direction (North, South, East, West), connected to it.</summary>
	public NodeView Add(string name, NodeView from, Vector3 direction) { return Node(name, from.transform.position + direction, from); }

	/// <summary>A virtual camera (inactive until CameraManager changes to it): following the target at an offset, or
	/// standing at target + offset and looking at it.</summary>
	public GameObject AddCamera(string name, Transform target, Vector3 offset, bool follow = true)
	{
		GameObject cam = Build.Go(name, Root, follow ? Vector3.zero : target.position + offset);
		cam.Add<VirtualCamera>();
		Build.Go("CM " + name, cam.transform).Add<CinemachineVirtualCamera>(c =>
		{
			if (follow) { c.Follow = target; c.TransposerTrackingOffset = offset; }
			c.LookAt = target;
		});
		cam.SetActive(false);
		return cam;
	}
}

static partial class Scenes
{
	public const int PlayerLayer = 8, NodeLayer = 9;
	public static LoadingScreenController Loading;

	static partial void RegisterLevels()
	{
		for (int i = 1; i <= 6; i++)
		{
			int index = i;
			Host.RegisterScene(index, LevelScene(index), () => BuildLevel(index));
		}
	}

	public static string LevelScene(int index) { return "0" + index + "_Level"; }

	// Level 1's parts from the other areas, and the last level's end.
	static partial void BuildLevelEnemies(Level l);
	static partial void BuildLevelPickups(Level l);
	static partial void BuildLevelStory(Level l);
	static partial void BuildLevelEffects(Level l);
	static partial void BuildLastLevel(Level level);

	static void BuildLevel(int index)
	{
		var level = new Level(index);
		level.Player = BuildPlayer(level);
		level.GameCamera = level.AddCamera("VCam_Game", level.Player.transform, new Vector3(0f, 12f, -8f));

		if (index == 1) BuildDemoLevel(level);
		else BuildSmallLevel(level);

		level.Player.StartNode = level.Start;
		level.Player.transform.position = level.Start.transform.position;
		BuildIntro(level);
		if (index == 1)
		{
			level.IntroStory = Content.IntroStory;
			BuildLevelEnemies(level);
			BuildLevelPickups(level);
			BuildLevelStory(level);
			BuildLevelEffects(level);
		}
		if (index == 6)
		{
			level.Finish.GetComponent<LevelFinishedNodeEffect>().LoadMainMenu = true;
			BuildLastLevel(level);
		}
		BuildIntroClip(level);
	}

	/// <summary>Start, a path with a side node, and the finish.</summary>
	static void BuildSmallLevel(Level l)
	{
		StartNode(l);
		NodeView path = l.Add("Node_Path", l.Start, Level.East);
		l.Add("Node_Side", path, Level.North);
		FinishNode(l, path, Level.East);
	}

	/// <summary>
	/// The start node with a dead end west, the finish two steps south past the checkpoint Node_Down, the hub north
	/// with its gates, and east a corridor of node effects, in this order: Node_Right, Node_Right2, Node_Camera,
	/// Node_FadeOut, Node_Checkpoint, Node_FadeIn, Node_Hide, Node_Jump, Node_AutoRun, Node_StopPoint, Node_Speed,
	/// Node_Sound, Node_Platform, Node_SneakPeek, Node_State.
	/// </summary>
	static void BuildDemoLevel(Level l)
	{
		NodeView start = StartNode(l);
		l.Add("Node_Left", start, Level.West);
		NodeView down = l.Add("Node_Down", start, Level.South);
		down.gameObject.Add<CameraChangeNodeEffect>(e => e.NewCamera = l.GameCamera);
		down.gameObject.Add<CheckPointNodeEffect>();
		FinishNode(l, down, Level.South);
		l.EffectGate = l.Add("Node_EffectGate", down, Level.West);
		NodeView hub = l.Add("Node_Hub", l.Add("Node_Up", start, Level.North), Level.North);
		l.EnemyGate = l.Add("Node_EnemyGate", hub, Level.West);
		l.PickupGate = l.Add("Node_PickupGate", hub, Level.East);
		l.StoryGate = l.Add("Node_StoryGate", hub, Level.North);

		GameObject top = l.AddCamera("VCam_Top", l.Player.transform, new Vector3(0f, 20f, -6f));
		GameObject alt = l.AddCamera("VCam_Alt", l.Player.transform, new Vector3(0f, 16f, -12f));
		GameObject building = Build.Go("Building", l.Root, new Vector3(16f, 0f, 4f));
		MeshRenderer wall = Build.Go("BuildingWall", building.transform).Add<MeshRenderer>(r => r.material = Build.Mat("BuildingWall").With("_Cutoff", 0f));
		BuildingFadeController fade = building.Add<BuildingFadeController>(b => { b.IsVisible = true; b.FadeMeshes = new List<MeshRenderer> { wall }; });

		NodeView node = l.Add("Node_Right2", l.Add("Node_Right", start, Level.East), Level.East);
		node = l.Add("Node_Camera", node, Level.East);
		node.gameObject.Add<CameraChangeNodeEffect>(e => { e.NewCamera = top; e.RevertToOriginalCam = true; });
		node = l.Add("Node_FadeOut", node, Level.East);
		node.gameObject.Add<FadeOutObjectNodeEffect>(e => { e.Controller = fade; e.FadeDuration = 0.5f; e.FadeEasing = Build.Linear(); });
		node = l.Add("Node_Checkpoint", node, Level.East);
		node.gameObject.Add<CameraChangeNodeEffect>(e => e.NewCamera = alt);
		node.gameObject.Add<CheckPointNodeEffect>();
		node = l.Add("Node_FadeIn", node, Level.East);
		node.gameObject.Add<FadeInObjectNodeEffect>(e => { e.Controller = fade; e.FadeDuration = 0.5f; e.FadeEasing = Build.Linear(); });
		NodeView hide = l.Add("Node_Hide", node, Level.East);
		hide.gameObject.Add<HideNodeEffect>();
		NodeView jump = l.Add("Node_Jump", hide, Level.East);
		jump.gameObject.Add<JumpNodeEffect>(e => { e.NeedsArrivalToEnable = false; e.OnlyIfCommingFrom = new List<NodeView> { hide }; });
		NodeView autoRun = l.Add("Node_AutoRun", jump, Level.East);
		NodeView stop = l.Add("Node_StopPoint", autoRun, Level.East);
		autoRun.gameObject.Add<AutoRunNodeEffect>(e => { e.TargetNode = stop; e.OnlyIfCommingFrom = new List<NodeView> { jump }; });
		stop.gameObject.Add<StopPointNodeEffect>();
		node = l.Add("Node_Speed", stop, Level.East);
		node.gameObject.Add<ChangeSpeedNodeEffect>(e => { e.NewSpeed = 8f; e.AutoProceed = true; e.TransitionEasing = Build.Linear(); e.OnlyIfCommingFrom = new List<NodeView> { stop }; });
		node = l.Add("Node_Sound", node, Level.East);
		node.gameObject.Add<AudioSource>();
		node.gameObject.Add<PlaySoundNodeEffect>(e => e.Sound = Build.Silent("NodeSound", 2f));
		GameObject platform = Build.Go("Platform", l.Root, node.transform.position + Level.East);
		platform.Add<MeshRenderer>(r => r.material = Build.Mat("Platform"));
		node = l.Node("Node_Platform", platform.transform.position, node, platform.transform);
		node.gameObject.Add<ParentToObjectNodeEffect>(e => e.NewRootObject = platform.transform);
		node = l.Add("Node_SneakPeek", node, Level.East);
		Transform view = Build.Go("SneakPeekView", l.Root, node.transform.position + new Vector3(6f, 0f, 8f)).transform;
		GameObject peek = l.AddCamera("VCam_SneakPeek", view, new Vector3(-6f, 10f, -16f), false);
		peek.GetComponent<VirtualCamera>().SneekPeakPosition = VirtualCamera.SneekPeakPositionEnum.RIGHT;
		node.gameObject.Add<CameraChangeNodeEffect>(e => { e.NewCamera = peek; e.RevertToOriginalCam = true; });
		node.gameObject.Add<SneakPeekNodeEffect>();
		node = l.Add("Node_State", node, Level.East);
		node.gameObject.Add<CameraChangeNodeEffect>(e => { e.NewCamera = peek; e.RevertToOriginalCam = true; });
		node.gameObject.Add<ChangeGameStateNodeEffect>(e => { e.newState = State.SNEAKPEEK_STATE; e.RevertOnLeave = true; });
	}

	/// <summary>The start node: the player's first checkpoint, with the game camera.</summary>
	static NodeView StartNode(Level l)
	{
		l.Start = l.Node("Node_Start", Vector3.zero);
		l.Start.gameObject.Add<CameraChangeNodeEffect>(e => e.NewCamera = l.GameCamera);
		l.Start.gameObject.Add<CheckPointNodeEffect>();
		return l.Start;
	}

	/// <summary>The finish node, and the hidden node beyond it that the player runs out to.</summary>
	static void FinishNode(Level l, NodeView from, Vector3 direction)
	{
		l.Finish = l.Add("Node_Finish", from, direction);
		NodeView runOut = l.Node("Node_RunOut", l.Finish.transform.position + direction);
		runOut.isUnreachable = true;
		l.Finish.gameObject.Add<LevelFinishedNodeEffect>(e => { e.RunOutNode = runOut; e.FadeOutDelay = 1f; e.FadeOutDuration = 1f; });
	}

	/// <summary>The player (its start node is set once the nodes are built), printing each node it reaches.</summary>
	static PlayerView BuildPlayer(Level l)
	{
		GameObject player = Build.Go("Player", l.Root);
		player.layer = PlayerLayer;
		var controller = new RuntimeAnimatorController { name = "PlayerAnimator" }.AddState("Idle");
		foreach (string p in new[] { "Walking", "Jump", "Hiding", "Climbing", "Sneaking", "GiveUp", "UseAbility", "LeapOfFaith", "GrapplingPulling", "GrapplingReady" })
			controller.AddParameter(p, AnimatorControllerParameterType.Bool);
		foreach (string p in new[] { "PlanarClimbDir", "VerticalClimbDir" }) controller.AddParameter(p, AnimatorControllerParameterType.Int);
		foreach (string p in new[] { "PlanarVelocity", "VerticalVelocity" }) controller.AddParameter(p, AnimatorControllerParameterType.Float);
		foreach (string p in new[] { "Pickup", "Hack" }) controller.AddParameter(p, AnimatorControllerParameterType.Trigger);
		Build.Go("PlayerVisual", player.transform).Add<Animator>(a => a.runtimeAnimatorController = controller);
		player.Add<SphereCollider>(c => c.radius = 0.4f);
		player.Add<Rigidbody>(r => { r.isKinematic = true; r.useGravity = false; });
		player.Add<RangeVisualizer>(r => r.ShowRangeVizEasing = Build.Linear());
		PlayerView view = player.Add<PlayerView>(p => p.Model = Content.PlayerModel);
		view.OnNodeReached += n => Console.WriteLine("node: " + view.visualPosition.MyTransform.name);
		return view;
	}

	/// <summary>The intro camera (the initial one, on only at the level start), and the animator that plays IntroCamPos
	/// with its relais.</summary>
	static void BuildIntro(Level l)
	{
		GameObject intro = Build.Go("Intro", l.Root);
		GameObject cam = l.AddCamera("VCam_Intro", l.Start.transform, new Vector3(0f, 24f, -20f), false);
		cam.transform.SetParent(intro.transform);
		cam.GetComponent<VirtualCamera>().IsInitalCamera = true;
		cam.SetActive(true);
		intro.Add<CameraChangeByGameState>(c =>
		{
			c.ActivationStates = new List<State> { State.LEVELSTART_SCREEN };
			c.IgnoreStates = new List<State> { State.STORY_SCREEN, State.STORY_SCREEN_CHOICE, State.DIALOGUE_SCREEN, State.PAUSE_SCREEN, State.OPTIONS_SCREEN };
		});
		intro.Add<Animator>();
		l.Intro = intro.Add<AnimationEventRelais>(r => { r.TargetCamera = l.GameCamera; r.AllowSkip = true; r.IntroStories = new List<StoryView>(); });
	}

	/// <summary>IntroCamPos's clip: the story at 1 s (when there is one), the switch to the game camera at 5 s.</summary>
	static void BuildIntroClip(Level l)
	{
		var clip = new AnimationClip { name = "IntroCamPos", length = 6f };
		if (l.IntroStory != null)
		{
			l.Intro.IntroStories.Add(l.IntroStory);
			clip.AddEvent(new AnimationEvent { time = 1f, functionName = "ShowStory", objectReferenceParameter = l.IntroStory });
		}
		clip.AddEvent(new AnimationEvent { time = 5f, functionName = "SwitchToCamera" });
		l.Intro.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "IntroAnimator" }.AddState("IntroCamPos", clip);
	}

	/// <summary>For the state command: the player's node, the live camera and what the player is doing.</summary>
	public static string PlayerState()
	{
		PlayerView p = GameView.Instance != null ? GameView.Instance.Player : null;
		if (p == null) return "";
		var doing = p.MyAnimator.parameters.Where(a => a.type == AnimatorControllerParameterType.Bool && p.MyAnimator.GetBool(a.name)).Select(a => a.name).ToList();
		if (!p.CanBeSeenByHuman) doing.Add("hidden");
		if (p.transform.parent != null) doing.Add("riding " + p.transform.parent.name);
		GameObject cam = CameraManager.Instance.CurrentCamera;
		return ", node: " + p.CurrentPosition.MyTransform.name + ", camera: " + (cam != null ? cam.name : "none") + " at " + Camera.main.transform.position
			+ (doing.Count > 0 ? ", player: " + string.Join(" ", doing) : "");
	}
}
