// The enemies' assets: the models of the patrolling and the courier sentinel, the security camera, the drone and the
// keycard door, the game-over stories and the guidance marker prefab; and the host's prints of what the enemies do
// (who detected the player, the game-over story, the guidance markers) and the enemies command.
using System;
using System.Linq;
using Evdarel;
using UnityEngine;
using State = Evdarel.GameController.State;

static partial class Content
{
	public static SentinelModel SentinelModel, CourierModel;
	public static CameraModel CameraModel;
	public static DroneModel DroneModel;
	public static DoorModel DoorModel;
	public static StoryView[] GameOverStories;
	/// <summary>A guidance marker: child 1 holds its line, child 2 the six ability icons.</summary>
	public static GameObject GuidanceStep;

	static partial void CreateEnemies()
	{
		const int playerOnly = 1 << Scenes.PlayerLayer;
		SentinelModel = Host.Asset<SentinelModel>("SentinelModel", m => Sentinel(m, 10f, 2f));
		CourierModel = Host.Asset<SentinelModel>("SentinelModel_Courier", m => Sentinel(m, 2f, 1f));
		CameraModel = Host.Asset<CameraModel>("CameraModel", m =>
		{
			Actor(m, 0f);
			m.SwayColor = m.PossibleSwayColor = new Color(1f, 0.2f, 0.2f, 0.5f);
			m.RayCastMask = m.DetectionMask = playerOnly;
			m.RayFanCount = 10;
			m.FieldOfView = 30f;
			m.SwayRange = 90f;
			m.WatchDistance = 3.5f;
			m.WaitTime = 1f;
			m.FadableSound = Build.Silent("CameraTurn", 1f);
			m.SwayTransitionEasing = Build.Linear();
		});
		DroneModel = Host.Asset<DroneModel>("DroneModel", m =>
		{
			Actor(m, 1.5f);
			m.ConeColor = new Color(1f, 0.5f, 0f, 0.5f);
			m.DetectorDistance = 3f;
			m.ScanSpeed = 2f;
			m.ScanRangeInDegrees = 5f;
			m.ScanFoV = 10f;
			m.AreaExtent = Vector2.one;
			m.DetectorDirection = DroneModel.DetectorDirectionEnum.DOWN;
			m.RayCastMask = m.DetectionMask = playerOnly;
		});
		DoorModel = Host.Asset<DoorModel>("DoorModel_Keycard", m =>
		{
			Actor(m, 0f);
			m.DoorColor = Color.white;
			m.DoorKey = Abilities[AbilityModel.AbilityTypeEnum.KEYCARD];
			m.DoorOpenSound = Build.Silent("DoorOpen", 0.5f);
		});
		GameOverStories = Enumerable.Range(1, 3).Select(i => Host.Asset<StoryView>("Story_GameOver_" + i)).ToArray();

		GuidanceStep = Build.Prefab("GuidanceStep", step =>
		{
			Build.Go("StepMarker", step).Add<MeshRenderer>(r => r.material = Build.Mat("GuidanceMarker"));
			Build.Go("StepLine", step).Add<LineRenderer>(r => r.material = Build.Mat("GuidanceLine"));
			Transform icons = Build.Go("StepIcons", step).transform;
			foreach (string icon in new[] { "Hack", "Camouflage", "Terminal", "Warp", "GrapplingHook", "TrueInformation" })
				Build.Go(icon + "Icon", icons).SetActive(false);
		});

		GameController.OnGameStateChanged += s =>
		{
			if (s == State.DIE_SCREEN && Scenes.detector != null) Console.WriteLine("detected by " + Scenes.detector);
			Scenes.detector = null;
		};
		UIMethodsGameOver.OnStory += (story, leave) => Console.WriteLine("game-over story: " + story.name);
		Frames.OnFrame += WatchGuidance;
		Program.Extra["enemies"] = cmd =>
		{
			var alive = Scenes.Enemies.Where(e => (UnityEngine.Object)e != null).ToList();
			if (alive.Count == 0) Console.WriteLine("error: no enemies here");
			foreach (IActor e in alive) Console.WriteLine(Describe(e));
		};
	}

	static void Actor(ActorModel m, float speed)
	{
		m.NodeMoveSpeed = m.NodeRunSpeed = speed;
		m.NodeMoveEasing = m.NodeClimbMoveEasingHorizontal = m.NodeClimbMoveEasingUp = m.NodeClimbMoveEasingDown = Build.Linear();
		m.NodeDefaultJumpEasing = m.NodeDefaultRollEasing = m.ClimbUpToStandEasing = m.StandToClimbDownEasing = Build.Linear();
		m.FadeEasing = Build.Linear();
		m.FadeDuration = 0.5f;
		m.EffectCanvas = PlayerModel.EffectCanvas;
	}

	/// <summary>A sentinel looking FieldOfView 40 degrees wide as far as the distance, at the player only.</summary>
	static void Sentinel(SentinelModel m, float watchDistance, float speed)
	{
		Actor(m, speed);
		m.SwayColor = new Color(1f, 0f, 0f, 0.5f);
		m.RayCastMask = 1 << Scenes.PlayerLayer;
		m.SwayTransitionEasing = Build.Linear();
		m.RayFanCount = 10;
		m.FieldOfView = 40f;
		m.WatchDistance = watchDistance;
	}

	/// <summary>An enemy's line for the enemies command: where it is, where it looks (a camera: its head), the node it
	/// walks to, and a door's open or shut.</summary>
	static string Describe(IActor e)
	{
		Transform look = e is CameraView camera ? camera.VisualRotation : e.MyTransform;
		string line = e.MyTransform.name + ": at " + e.MyTransform.position + " facing " + Mathf.RoundToInt(look.eulerAngles.y) % 360;
		if (e.CurrentPosition != null) line += ", node " + e.CurrentPosition.MyTransform.name;
		if (e is DoorView door) line += door.IsDoorOpen ? ", open" : ", shut";
		return e.IsHacked ? line + ", hacked" : line;
	}

	static string shownGuidance = "off";

	/// <summary>Prints the nodes the guidance markers stand on whenever they change, and "off" when they are taken down.</summary>
	static void WatchGuidance()
	{
		PlayerGuidance guidance = Scenes.Guidance;
		if (guidance == null) { shownGuidance = "off"; return; }
		string shown = !guidance.Initiated ? "off" : string.Join(" ", Host.Roots()
			.Where(r => r.name.StartsWith("GuidanceMarker_") && r.activeSelf)
			.Select(r => Scenes.EnemyLevel.Nodes.Values.OrderBy(n => (n.transform.position - r.transform.position).sqrMagnitude).First().name));
		if (shown == shownGuidance) return;
		shownGuidance = shown;
		Console.WriteLine("guidance: " + (shown.Length > 0 ? shown : "none"));
	}
}
