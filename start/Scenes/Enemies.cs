// Level 1's enemy branch, west of Node_EnemyGate, and the canvases of death and guidance. The player's nodes lie on the
// grid (x west, z north): the checkpoint Node_EnemyCheckpoint (-8,8) with south of it Node_Keycard (-8,4) and its
// keycard pickup, Node_SentinelHall (-12,8) with north of it the hide node Node_SentinelHide (-12,12) (hiding from the
// step onto it) and Node_SentinelSight (-12,16); west of the hall Node_CameraHall (-16,8) with north of it
// Node_SentinelSide (-16,12), Node_DoorApproach (-16,16), Node_DoorFront (-16,20) and through the door Node_DoorBack
// (-16,24), and south Node_CameraSight (-16,4); then Node_DroneHall (-20,8) with Node_DroneScan (-20,4), Node_DockHall
// (-24,8) with Node_DroneDock (-24,4). The actors walk nodes of their own, out of the player's reach.
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	/// <summary>Layer of the enemies (SentinelView, CameraView and DroneView set it themselves).</summary>
	public const int EnemyLayer = 10;
	/// <summary>Level 1's enemies and the guidance, for the host's prints; the level's nodes to name guidance markers.</summary>
	public static readonly List<IActor> Enemies = new List<IActor>();
	public static PlayerGuidance Guidance;
	public static Level EnemyLevel;

	static partial void BuildLevelEnemies(Level l)
	{
		EnemyLevel = l;
		Enemies.Clear();
		NodeView checkpoint = l.Add("Node_EnemyCheckpoint", l.EnemyGate, Level.West);
		checkpoint.gameObject.Add<CameraChangeNodeEffect>(e => e.NewCamera = l.GameCamera);
		checkpoint.gameObject.Add<CheckPointNodeEffect>();
		Pickup(l, "Pickup_Keycard", l.Add("Node_Keycard", checkpoint, Level.South), Content.KeycardPickup);
		NodeView hall = l.Add("Node_SentinelHall", checkpoint, Level.West);
		NodeView hide = l.Add("Node_SentinelHide", hall, Level.North);
		hide.gameObject.Add<HideNodeEffect>(e => e.NeedsArrivalToEnable = false);
		l.Add("Node_SentinelSight", hide, Level.North);
		NodeView cameraHall = l.Add("Node_CameraHall", hall, Level.West);
		NodeView front = l.Add("Node_DoorFront", l.Add("Node_DoorApproach", l.Add("Node_SentinelSide", cameraHall, Level.North), Level.North), Level.North);
		l.Add("Node_DoorBack", front, Level.North);
		l.Add("Node_CameraSight", cameraHall, Level.South);
		NodeView droneHall = l.Add("Node_DroneHall", cameraHall, Level.West);
		l.Add("Node_DroneScan", droneHall, Level.South);
		l.Add("Node_DroneDock", l.Add("Node_DockHall", droneHall, Level.West), Level.South);

		// The patrol looks south over the sight and hide nodes; the courier, near enough to be alarmed with it, carries a
		// keycard through the door. The camera and the drone watch the nodes south of their halls.
		Sentinel(l, "Sentinel_Patrol", Content.SentinelModel, 180f, ActorPath(l, "Sentinel_PostNorth", new Vector3(-12f, 0f, 24f), "Sentinel_PostSouth", new Vector3(-12f, 0f, 20f)));
		Sentinel(l, "Sentinel_Courier", Content.CourierModel, 0f, ActorPath(l, "Courier_PostSouth", new Vector3(-18f, 0f, 14f), "Courier_PostNorth", new Vector3(-18f, 0f, 26f)))
			.MyKeyCards.Add(Content.Abilities[AbilityModel.AbilityTypeEnum.KEYCARD]);
		SecurityCamera(l);
		Drone(l, ActorPath(l, "Drone_High", new Vector3(-20f, 2.5f, 4f), "Drone_Low", new Vector3(-24f, 0.3f, 4f)));
		Door(l);

		var guide = new LevelGuide { Path = new List<GuidanceNode>() };
		foreach (string name in new[] { "Node_EnemyCheckpoint", "Node_SentinelHall", "Node_CameraHall", "Node_DroneHall", "Node_DockHall" })
			guide.Path.Add(new GuidanceNode(l.Nodes[name]) { AbilityIndications = new List<AbilityModel.AbilityTypeEnum>() });
		Guidance = Build.Go("PlayerGuidance", l.Root).Add<PlayerGuidance>(g =>
		{
			g.MyModel = Content.Levels[0];
			g.Guides = new List<LevelGuide> { guide };
			g.SingleStepPrefab = Content.GuidanceStep;
			g.GuidanceDistance = 2;
		});
	}

	/// <summary>Two nodes of an actor's own (unreachable, unconnected, out of the nodes' layer that a tap hits), as its ping-pong path.</summary>
	static NodeView[] ActorPath(Level l, string first, Vector3 a, string second, Vector3 b)
	{
		NodeView[] path = { l.Node(first, a), l.Node(second, b) };
		foreach (NodeView n in path) { n.isUnreachable = true; n.gameObject.layer = 0; }
		return path;
	}

	/// <summary>An enemy's object at the start of its path or at a position, facing a direction (degrees from north).</summary>
	static GameObject Enemy(Level l, string name, Vector3 position, float facing)
	{
		GameObject go = Build.Go(name, l.Root, position);
		go.layer = EnemyLayer;
		go.transform.rotation = Quaternion.Euler(0f, facing, 0f);
		return go;
	}

	static SentinelView Sentinel(Level l, string name, SentinelModel model, float facing, NodeView[] path)
	{
		GameObject go = Enemy(l, name, path[0].transform.position, facing);
		go.Add<SphereCollider>(c => c.radius = 0.5f);
		go.Add<Rigidbody>(r => { r.isKinematic = true; r.useGravity = false; });
		return Watched(go.Add<SentinelView>(s =>
		{
			s.Model = model;
			s.StartNode = path[0];
			s.Path = path;
			s.PathType = SentinelView.PathTypeEnum.PINGPONG;
			s.DetectorMaterial = Build.Mat("Detector_" + name);
			s.MyKeyCards = new List<AbilityModel>();
			s.OnActorDetected = () => detector = name;
		}));
	}

	/// <summary>A camera at (-18,6) turned south-east to Node_CameraSight; its head (VisualRotation) sways.</summary>
	static void SecurityCamera(Level l)
	{
		GameObject go = Enemy(l, "SecurityCamera", new Vector3(-18f, 0f, 6f), 135f);
		go.Add<SphereCollider>(c => c.radius = 0.4f);
		Transform head = Build.Go("CameraHead", go.transform).transform;
		Watched(go.Add<CameraView>(c =>
		{
			c.Model = Content.CameraModel;
			c.VisualRotation = head;
			c.DetectorMaterial = Build.Mat("Detector_Camera");
			c.DetectorRangeMaterial = Build.Mat("DetectorRange_Camera");
			c.OnActorDetected = () => detector = c.name;
		}));
	}

	/// <summary>A drone with a touching trigger and a scan camera whose origin has the four corner children the scan
	/// rays start from (forward+up, back+up, back+down, forward+down).</summary>
	static void Drone(Level l, NodeView[] path)
	{
		GameObject go = Enemy(l, "Drone", path[0].transform.position, 270f);
		go.Add<SphereCollider>(c => { c.radius = 0.6f; c.isTrigger = true; });
		Transform scan = Build.Go("ScanCamera", go.transform).transform;
		Transform origin = Build.Go("ScanOrigin", scan).transform;
		foreach (Vector3 corner in new[] { new Vector3(0f, 0.1f, 0.1f), new Vector3(0f, 0.1f, -0.1f), new Vector3(0f, -0.1f, -0.1f), new Vector3(0f, -0.1f, 0.1f) })
			Build.Go("Corner", origin, corner);
		Watched(go.Add<DroneView>(d =>
		{
			d.Model = Content.DroneModel;
			d.StartNode = path[0];
			d.Path = path;
			d.PathType = DroneView.PathTypeEnum.PINGPONG;
			d.ScanCamera = scan;
			d.ScanOrigin = origin;
			d.DetectorMaterial = Build.Mat("Detector_Drone");
			d.OnActorDetected = () => detector = d.name;
		}));
	}

	/// <summary>A keycard door four wide across the player's way at (-16,22) and the courier's at (-18,22): its trigger
	/// opens it, its barrier (DoorVisual, between the two poles) kills who walks into it shut.</summary>
	static void Door(Level l)
	{
		GameObject go = Enemy(l, "Door", new Vector3(-17f, 0f, 22f), 0f);
		go.Add<BoxCollider>(c => { c.size = new Vector3(4f, 2f, 3f); c.isTrigger = true; });
		Pole(go.transform, "DoorPoleLeft", -2f);
		GameObject barrier = Build.Go("DoorVisual", go.transform);
		barrier.Add<BoxCollider>(c => { c.size = new Vector3(4f, 2f, 0.3f); c.isTrigger = true; });
		barrier.Add<ActorDetector>(a => a.Detector = go);
		Build.Go("DoorPanel", barrier.transform).Add<MeshRenderer>(r => r.material = Build.Mat("DoorPanel"));
		Pole(go.transform, "DoorPoleRight", 2f);
		Watched(go.Add<DoorView>(d => { d.Model = Content.DoorModel; d.DoorVisual = barrier; }));
	}

	/// <summary>A pole whose mesh has the light material in slot 1.</summary>
	static void Pole(Transform door, string name, float x)
	{
		Build.Go(name + "Mesh", Build.Go(name, door, new Vector3(x, 0f, 0f)).transform).Add<MeshRenderer>(r => r.materials = new[] { Build.Mat(name), Build.Mat(name + "Light") });
	}

	static T Watched<T>(T enemy) where T : IActor
	{
		Enemies.Add(enemy);
		return enemy;
	}

	/// <summary>The enemy whose detection comes before the next DIE_SCREEN (printed by the host).</summary>
	public static string detector;

	static partial void BuildEnemyCanvases()
	{
		UICanvas dieCanvas = Build.Canvas("Canvas_Die", State.DIE_SCREEN);
		dieCanvas.gameObject.Add<UIMethodsGameOver>(g => g.Stories = Content.GameOverStories);
		Transform die = dieCanvas.Panel();
		Build.Text(die, "DieTitle", "ENEMY_DIED", true);
		Build.Button(die, "RestartButton", UI.Restart, "ENEMY_RESTART");
		Build.Button(die, "CheckpointButton", UI.Checkpoint, "ENEMY_CHECKPOINT");

		Transform confirm = Build.Canvas("Canvas_ConfirmCheckpoint", State.CONFIRM_CHECKPOINT).Panel();
		Build.Text(confirm, "CheckpointQuestion", "ENEMY_CONFIRM_CHECKPOINT", true);
		Build.Button(confirm, "CheckpointYesButton", UI.ReallyLoadCheckpoint, "00_YES");
		Build.Button(confirm, "CheckpointNoButton", UI.Back, "00_NO");

		Transform offer = Build.Canvas("Canvas_Guidance", State.PLAYERGUIDANCE_MODAL).Panel();
		Build.Text(offer, "GuidanceQuestion", "GUIDANCE_OFFER", true);
		Build.Button(offer, "GuidanceAcceptButton", UI.SetUpGuidance, "GUIDANCE_ACCEPT").onClick.AddPersistentListener(UI.Resume);
		Build.Button(offer, "GuidanceDeclineButton", UI.ResetGuidanceTime, "GUIDANCE_DECLINE").onClick.AddPersistentListener(UI.Resume);

		Transform off = Build.Canvas("Canvas_GuidanceOff", State.PLAYERGUIDANCE_MODAL_DEACTIVATE).Panel();
		Build.Text(off, "GuidanceOffQuestion", "GUIDANCE_OFF_QUESTION", true);
		Build.Button(off, "GuidanceOffButton", UI.TearDownGuidance, "00_YES").onClick.AddPersistentListener(UI.Resume);
		Build.Button(off, "GuidanceKeepButton", UI.Resume, "00_NO");

		Build.Button(Build.Canvas("Canvas_PauseGuidance", State.PAUSE_SCREEN).Panel(), "GuidanceButton", UI.ToggleGuidance, "GUIDANCE_TOGGLE");
	}
}
