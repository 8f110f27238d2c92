/*
 * Checks the enemies, the keycard door and the player guidance. Most tests script a full run
 * through StartProgram: ToHall reaches the enemy branch, the Die and Reload pieces handle dying
 * and reloading, and the printed state, enemy, guidance and analytics lines are matched. The later
 * tests build one guard, drone, door or guidance in-process on a Host scene and call them
 * directly, with Target as the one they see. Runs share one data directory set in the static
 * constructor. The keycard and dev-mode runs get their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;
using Xunit;

public class EnemyTests
{
	static EnemyTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>
	/// Each swipe is followed by 1.5 s, so the move ends before the next command.
	/// </summary>
	static string Swipes(params string[] directions) { return string.Concat(directions.Select(d => "swipe " + d + "; wait 1.5; ")); }

	/// <summary>Into level 1 and along the enemy branch to Node_SentinelHall.</summary>
	static readonly string ToHall = LevelTests.IntoLevel(1) + Swipes("up", "up", "left", "left", "left");

	/// <summary>From the checkpoint, up past the hide node into the patrol's sight, dying; and back to the checkpoint.</summary>
	const string Die = "swipe left; wait 1.5; swipe up; wait 1.5; swipe up; wait 8; ", Reload = "click CheckpointButton; click CheckpointYesButton; wait 2.5; ", DieAndReload = Die + Reload;

	/// <summary>
	/// Only the output lines that start with the given prefix.
	/// </summary>
	static string[] Lines(string output, string start) { return output.Split('\n').Where(l => l.StartsWith(start)).ToArray(); }

	[Fact]
	public void TheSentinelWalksItsPathAndSeesThePlayerInItsFanButNotHiddenOrBesideIt()
	{
		// Reads the enemies three times 1.5 s apart, then hides and waits 10 s. It comes back out,
		// hides again and waits, then steps up into sight and waits 8 s.
		string output = StartProgram.FromMenu(ToHall + "enemies; wait 1.5; enemies; wait 1.5; enemies; " + Swipes("left", "up", "up") + "wait 10; state; "
			+ Swipes("down", "down", "right", "up") + "wait 10; state; swipe up; wait 8; state");
		// Across the readings, the patrol must stand at both of its posts.
		string[] patrol = Lines(output, "Sentinel_Patrol: ");
		Assert.Contains(patrol, l => l.EndsWith("node Sentinel_PostSouth"));
		Assert.Contains(patrol, l => l.EndsWith("node Sentinel_PostNorth"));
		StartProgram.InOrder(output, "state: GAME_SCREEN, scene: 01_Level, node: Node_DoorApproach,", "node: Node_SentinelHide\n",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_SentinelHide, camera: VCam_Game at (-12.0, 12.0, 4.0), player: hidden",
			"Analytics event: category=LevelInteraction, action=Detected, label=BySentinel", "ENGAGE\nENGAGE\n", "detected by Sentinel_Patrol\nstate: DIE_SCREEN");
		// The death must come after the last hidden state, so hiding kept the player alive and
		// only leaving it got them seen.
		Assert.True(output.IndexOf("DIE_SCREEN") > output.LastIndexOf("player: hidden"));
	}

	[Fact]
	public void TheSecurityCameraSwaysAndKillsAPlayerInItsCone()
	{
		string output = StartProgram.FromMenu(ToHall + "swipe left; wait 1.5; enemies; wait 1; enemies; swipe down; wait 6");
		// Two readings one second apart.
		string[] camera = Lines(output, "SecurityCamera: ");
		// Different readings mean the camera swayed between them.
		Assert.NotEqual(camera[0], camera[1]);
		StartProgram.InOrder(output, "node: Node_CameraHall", "detected by SecurityCamera\nstate: DIE_SCREEN", "label=BySecurityCamera");
	}

	[Fact]
	public void TheDronePatrolsItsPathItsScanDetectsThePlayerAndTouchingItKills()
	{
		string scanned = StartProgram.FromMenu(ToHall + Swipes("left", "left") + "enemies; wait 2; enemies; swipe down; wait 8");
		string[] drone = Lines(scanned, "Drone: ");
		Assert.Contains(drone, l => l.EndsWith("node Drone_Low"));
		Assert.Contains(drone, l => l.EndsWith("node Drone_High"));
		StartProgram.InOrder(scanned, "node: Node_DroneHall", "label=ByDrone", "detected by Drone\nstate: DIE_SCREEN");

		// A second run where the player walks into the drone instead of being scanned.
		string touched = StartProgram.FromMenu(ToHall + Swipes("left", "left", "left") + "swipe down; wait 8");
		StartProgram.InOrder(touched, "node: Node_DockHall", "detected by Drone\nstate: DIE_SCREEN");
		// Touching kills without the scan's analytics event.
		Assert.DoesNotContain("label=ByDrone", touched);
	}

	[Fact]
	public void TheDoorOpensForItsKeycardOnThePlayerOrTheCourierAndShutsAfterItsDelay()
	{
		string toDoor = ToHall + Swipes("left", "up", "up", "up");
		// No keycard in this run: the door is read, and then again 4 s later.
		string shut = StartProgram.FromMenu(toDoor + "enemies; wait 4; enemies; swipe up; wait 2; state");
		// The courier near the door opens it and it shuts again. The run is expected to end on the
		// die screen at Node_DoorBack.
		StartProgram.InOrder(shut, "node: Node_DoorFront", "Sentinel_Courier: at (-18.0, 0.0, 22.", "Door: at (-17.0, 0.0, 22.0) facing 0, open",
			"Door: at (-17.0, 0.0, 22.0) facing 0, shut", "state: DIE_SCREEN", "state: DIE_SCREEN, scene: 01_Level, node: Node_DoorBack");

		// A separate data directory with a save already holding ABILITY_KEYCARD, so the player
		// carries the key into the level.
		string dir = StartProgram.NewDataDir();
		var save = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true, Level = 1 };
		save.Abilities.Add("ABILITY_KEYCARD");
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), save);
		string opened = StartProgram.FromMenu(toDoor + "wait 4; enemies; swipe up; wait 0.5; enemies; wait 1.5; enemies", dir);
		// The last word of each door line: shut before the player arrives, open for the keycard,
		// shut again after its delay.
		Assert.Equal(new[] { "shut", "open", "shut" }, Lines(opened, "Door: ").Select(l => l.Substring(l.LastIndexOf(' ') + 1)));
		StartProgram.InOrder(opened, "node: Node_DoorBack");
		Assert.DoesNotContain("DIE_SCREEN", opened);
	}

	[Fact]
	public void InDevModeNoEnemyKillsThePlayer()
	{
		// Walks past every enemy's sight with the dev-mode data directory.
		string output = StartProgram.FromMenu(ToHall + Swipes("up", "up") + "wait 6; " + Swipes("down", "down", "left", "down") + "wait 5; "
			+ Swipes("up", "up", "up", "up", "up", "down", "down", "down", "down", "left", "down") + "wait 6; " + Swipes("up", "left", "down") + "wait 6; state", LevelTests.DevModeDir());
		StartProgram.InOrder(output, "node: Node_SentinelSight", "label=BySentinel", "node: Node_CameraSight", "node: Node_DoorBack", "node: Node_DroneScan",
			"node: Node_DroneDock", "state: GAME_SCREEN, scene: 01_Level, node: Node_DroneDock");
		// The sentinel's analytics label is still expected, but no death and no detection line.
		Assert.DoesNotContain("DIE_SCREEN", output);
		Assert.DoesNotContain("detected by", output);
	}

	[Fact]
	public void AfterDeathTheCheckpointResetsTheEnemiesBehindAFadeOrARestartStartsTheLevelAgainWithAGameOverStory()
	{
		// Dies, confirms the checkpoint, reads the enemies after it, then dies again and restarts
		// the level.
		string output = StartProgram.FromMenu(ToHall + "swipe up; wait 1.5; swipe up; wait 8; texts; click CheckpointButton; texts; click CheckpointYesButton; wait 1.3; state; enemies; "
			+ Die + "click RestartButton; wait 0.5; state; wait 6; state");
		// Between the black and the game fade, the enemies are back at their start positions and
		// posts.
		StartProgram.InOrder(output, "state: DIE_SCREEN", "game-over story: Story_GameOver_", "story portrait: Portrait_", "DieTitle: You were seen.", "RestartButtonLabel: Restart level",
			"CheckpointButtonLabel: Last checkpoint", "StoryText: ", "state: CONFIRM_CHECKPOINT", "CheckpointQuestion: Go back to the last checkpoint?",
			"screen fade: black", "state: GAME_SCREEN, scene: 01_Level, node: Node_EnemyCheckpoint", "Sentinel_Patrol: at (-12.0, 0.0, 2", "facing 180, node Sentinel_PostSouth",
			"Sentinel_Courier: at (-18.0, 0.0, 14.", "facing 0, node Courier_PostNorth", "Drone: at (-20.", "node Drone_Low", "screen fade: game", "state: DIE_SCREEN", "game-over story: Story_GameOver_",
			"state: LEVELSTART_SCREEN", "state: LEVELSTART_SCREEN, scene: 01_Level, node: Node_Start", "state: GAME_SCREEN, scene: 01_Level, node: Node_Start");
	}

	[Fact]
	public void AfterThreeDeathsGuidanceIsOfferedAndItsMarkersFollowThePlayerUntilTornDown()
	{
		// First death, checkpoint declined back to the die screen, then a reload and two more
		// die-and-reload rounds, making three deaths.
		string output = StartProgram.FromMenu(ToHall + "swipe right; wait 1.5; " + Die + "click CheckpointButton; click CheckpointNoButton; " + Reload + DieAndReload + DieAndReload
			+ "texts; click GuidanceAcceptButton; wait 0.5; "
			+ Swipes("left", "left", "left", "left") + "click PauseButton; click GuidanceButton; click GuidanceOffButton");
		StartProgram.InOrder(output, "state: CONFIRM_CHECKPOINT", "state: DIE_SCREEN", "Already triggered", "state: PLAYERGUIDANCE_MODAL", "GuidanceQuestion: Lost? Shall I show you the way?",
			"guidance: Node_SentinelHall Node_CameraHall Node_DroneHall", "node: Node_CameraHall", "guidance: Node_CameraHall Node_DroneHall Node_DockHall",
			"guidance: Node_DroneHall Node_DockHall", "node: Node_DockHall", "guidance: none", "state: PLAYERGUIDANCE_MODAL_DEACTIVATE", "guidance: off");
		// Exactly three detections come before the guidance modal first shows.
		Assert.Equal(3, Lines(output.Substring(0, output.IndexOf("state: PLAYERGUIDANCE_MODAL")), "detected by").Length);
	}

	[Fact]
	public void GuidanceIsOfferedAfterTwoMinutesWithoutANewNodeOrThreeDeathsWithinTwoMinutesOfEachOther()
	{
		// Two deaths, 122 s without a new node, a decline, 30 s, then three more deaths.
		string output = StartProgram.FromMenu(ToHall + "swipe right; wait 1.5; " + DieAndReload + DieAndReload + "wait 122; click GuidanceDeclineButton; wait 30; "
			+ DieAndReload + DieAndReload + DieAndReload + "state");
		// Keeps only the death and modal lines, so their positions show what set off each offer.
		string[] changes = output.Split('\n').Where(l => l.StartsWith("detected by") || l == "state: PLAYERGUIDANCE_MODAL").ToArray();
		// Index 2 is the modal after two deaths and over two minutes idle. Indices 3 to 5 are the
		// three later deaths, within two minutes of each other. The first two deaths lie more than
		// two minutes before them and do not add up with them, and the modal follows at index 6.
		Assert.Equal(new[] { 2, 6 }, changes.Select((l, i) => (l, i)).Where(x => x.l == "state: PLAYERGUIDANCE_MODAL").Select(x => x.i));
		// Five deaths and two offers in all.
		Assert.Equal(7, changes.Length);
	}

	[Fact]
	public void GuidanceGoesOnToTheNextGuideFromItsStartShowsEachNodesOwnIconsAndStartsOnANodeOfAnAbsolvedGuide()
	{
		Host.RegisterScene(75, "TestGuidance", null);
		Host.LoadFirstScene(75);
		var step = new GameObject("GuidanceStep");
		// Step prefab layout: child 0 is the marker, child 1 the line with its LineRenderer, child
		// 2 the icons.
		foreach (string part in new[] { "Marker", "Line", "Icons" }) new GameObject(part).transform.SetParent(step.transform);
		step.transform.GetChild(1).gameObject.AddComponent<LineRenderer>();
		foreach (string icon in new[] { "Hack", "Camouflage", "Terminal", "Warp", "Grappling", "True" }) new GameObject(icon).transform.SetParent(step.transform.GetChild(2));
		var off = new GameObject("Nodes");
		// The nodes sit under an inactive parent, so NodeView's Awake does not run. They stand 4
		// units apart, so x / 4 gives each node's index.
		off.SetActive(false);
		NodeView[] nodes = Enumerable.Range(0, 5).Select(i =>
		{
			var node = new GameObject("N" + i);
			node.transform.SetParent(off.transform);
			node.transform.position = new Vector3(4f * i, 0f, 0f);
			return node.AddComponent<NodeView>();
		}).ToArray();
		GuidanceNode At(int i, params AbilityModel.AbilityTypeEnum[] icons) { return new GuidanceNode(nodes[i]) { AbilityIndications = icons.ToList() }; }
		// The two guides share node 2: the first ends where the second starts.
		var first = new LevelGuide { Path = new List<GuidanceNode> { At(0), At(1), At(2) } };
		var second = new LevelGuide { Path = new List<GuidanceNode> { At(2), At(3, AbilityModel.AbilityTypeEnum.WARP), At(4, AbilityModel.AbilityTypeEnum.HACK) } };
		var view = new GameObject("GameView");
		view.SetActive(false);
		GameView.Instance = view.AddComponent<GameView>();
		Target player = NewTarget();
		GameView.Instance.RegisterPlayer(player);
		PlayerGuidance guidance = view.AddComponent<PlayerGuidance>();
		guidance.Guides = new List<LevelGuide> { first, second };
		// Each marker is made from the step object turned into a prefab.
		guidance.SingleStepPrefab = Host.MakePrefab(step);
		guidance.GuidanceDistance = 1;
		// Start is not public, so it is called through reflection.
		typeof(PlayerGuidance).GetMethod("Start", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(guidance, null);
		// Each shown marker: the node it stands on, and its icons.
		string Shown() { return string.Join(" ", Host.Roots().Where(r => r.name.StartsWith("GuidanceMarker_") && r.activeSelf)
			.Select(r => Mathf.RoundToInt(r.transform.position.x / 4f) + string.Concat(r.transform.GetChild(2).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => ":" + t.name)))); }

		// Standing on node 1 of the first guide, guidance is set up.
		player.StandOn(nodes[1]);
		guidance.SetUpGuidance();
		player.OnNodeReached(nodes[2]);
		// Reaching node 2 finishes the first guide, so the markers go on from the second guide's
		// start: node 2 and node 3 with its warp icon.
		Assert.Equal("2 3:Warp", Shown());
		player.OnNodeReached(nodes[3]);
		// One node further, the markers move on to 3 and 4, each showing only its own icon.
		Assert.Equal("3:Warp 4:Hack", Shown());
		guidance.TearDownGuidance();
		guidance.SetUpGuidance();
		// Set up again, it must start even though the first guide has already been completed.
		Assert.True(guidance.Initiated);

		UnityEngine.Object.DestroyImmediate(view);
		UnityEngine.Object.DestroyImmediate(player.gameObject);
		GameView.Instance = null;
	}

	/// <summary>A player as the enemies see it: a controller for its visibility, without the level it would need to wake.</summary>
	class Target : PlayerView
	{
		/// <summary>
		/// Only a fresh controller, so visibility and detection work without a level.
		/// </summary>
		public override void Awake() { Controller = new PlayerController<PlayerModel>(); }
		public override void OnDestroy() { }
		/// <summary>
		/// Sets the controller's position directly, as if the player stood on the node.
		/// </summary>
		public void StandOn(INode node) { Controller.CurrentPosition = node; }
	}

	class Courier : SentinelView
	{
		/// <summary>
		/// Empty Awake and OnDestroy, so a courier needs no model or level to carry keycards.
		/// </summary>
		public override void Awake() { }
		public override void OnDestroy() { }
	}

	static Target NewTarget()
	{
		// Layer 8 matches the ray-cast masks of 1 << 8 used by the enemies below.
		var go = new GameObject("Target") { layer = 8 };
		go.AddComponent<SphereCollider>().radius = 0.4f;
		return go.AddComponent<Target>();
	}

	[Fact]
	public void TheRayFanSeesAVisiblePlayerOnlyInsideItsFieldOfViewAndWatchDistance()
	{
		Host.RegisterScene(48, "TestRayFan", null);
		Host.LoadFirstScene(48);
		// Field of view 40, with ray casts that only hit layer 8.
		var model = Host.Asset<SentinelModel>("Fan", m => { m.FieldOfView = 40f; m.RayCastMask = 1 << 8; });
		var fan = new SentinelController<SentinelModel> { CurrentWatchDistance = 10f, IsInGame = true };
		fan.Setup(model, model);
		int detections = 0;
		fan.OnDetectActor += () => detections++;
		var eye = new GameObject("Eye");
		Target target = NewTarget();
		// Cases: straight ahead at 8, 14° off at (2, 8), hidden, beyond the watch distance of 10,
		// 45° off at (6, 6), and behind.
		foreach (var (x, z, hidden, seen) in new[] { (0f, 8f, false, true), (2f, 8f, false, true), (0f, 8f, true, false), (0f, 11f, false, false), (6f, 6f, false, false), (0f, -5f, false, false) })
		{
			target.transform.position = new Vector3(x, 0f, z);
			// Detection is cleared before each case, so Detected reflects only this cast.
			target.SetDetected(false);
			if (hidden) target.Hide(); else target.Unhide();
			int before = detections;
			// Each seen case must add exactly one detection event.
			Assert.Equal(seen, fan.RayFan(eye, 10).Length > 0);
			Assert.Equal(seen ? before + 1 : before, detections);
			Assert.Equal(seen, target.Detected);
		}
		UnityEngine.Object.DestroyImmediate(target.gameObject);
	}

	[Fact]
	public void AGuardOnASingleTraversalStaysAtItsLastNodeAndOneThatLoopsOutStartsAgainAtItsFirst()
	{
		// A two-node path: a single traversal must stay on node 1, while a loop out returns to
		// node 0.
		foreach (var (type, last) in new[] { (SentinelView.PathTypeEnum.SINGLE_TRAVERS, 1), (SentinelView.PathTypeEnum.LOOP_OUT, 0) })
		{
			SentinelView guard = null;
			AbilityTests.Scene(56, () =>
			{
				guard = new GameObject("Guard").AddComponent<SentinelView>();
				guard.Model = AbilityTests.Model<SentinelModel>(m => { });
				guard.Path = new[] { AbilityTests.Node("First", 0f, 0f), AbilityTests.Node("Last", 0f, 4f) };
				guard.StartNode = guard.Path[0];
				guard.PathType = type;
			});
			// After GameStart the guard's current position is the path's second node.
			guard.GameStart();
			Assert.Same(guard.Path[1], guard.CurrentPosition);
			guard.TriggerNodeReached();
			Assert.Same(guard.Path[last], guard.CurrentPosition);
		}
	}

	[Fact]
	public void ADroneWithoutAScanOriginScansFromTheCornersOnItsOwnObject()
	{
		DroneView drone = null;
		AbilityTests.Scene(57, () =>
		{
			new GameObject("GameView").AddComponent<GameView>().Model = Host.Asset<GameModel>("TestModel");
			var go = new GameObject("Drone");
			// Four corners 0.1 units round the drone's own origin.
			foreach (Vector3 corner in new[] { new Vector3(0f, 0.1f, 0.1f), new Vector3(0f, 0.1f, -0.1f), new Vector3(0f, -0.1f, -0.1f), new Vector3(0f, -0.1f, 0.1f) })
			{
				var c = new GameObject("Corner");
				c.transform.SetParent(go.transform);
				c.transform.localPosition = corner;
			}
			drone = go.AddComponent<DroneView>();
			// Four rays reaching 3 units, hitting only layer 8.
			drone.Model = AbilityTests.Model<DroneModel>(m => { m.RayFanCount = 4; m.DetectorDistance = 3f; m.RayCastMask = 1 << 8; });
			drone.ScanCamera = new GameObject("ScanCamera").transform;
			drone.IgnoreGameLoop = true;
		});
		Target target = NewTarget();
		// The target is 2 units away, within the detector distance of 3.
		target.transform.position = new Vector3(-2f, 0f, 0f);
		// A single Update call must be enough to detect the target.
		drone.Update();
		Assert.True(target.Detected);
		UnityEngine.Object.DestroyImmediate(target.gameObject);
	}

	[Fact]
	public void TheDoorOpensOnlyForItsKeycardOnAPlayerOrASentinelAndTurnsBackWhenToldSoMidway()
	{
		Host.RegisterScene(49, "TestDoor", null);
		Host.LoadFirstScene(49);
		// The door's key is the keycard asset, while the other asset has a different ability name.
		var keycard = Host.Asset<AbilityModel>("Keycard", a => a.AbilityName = "ABILITY_KEYCARD");
		var other = Host.Asset<AbilityModel>("Other", a => a.AbilityName = "ABILITY_HACK");
		DoorView door = null;
		Host.Build(() =>
		{
			new GameObject("ActorManager").AddComponent<ActorManager>();
			var canvas = new GameObject("EffectCanvas");
			new GameObject("Frame").transform.SetParent(canvas.transform);
			var timer = new GameObject("Timer");
			timer.transform.SetParent(canvas.transform);
			new GameObject("Fill").AddComponent<Image>().transform.SetParent(timer.transform);
			// The effect canvas is made a prefab and used as the door model's canvas.
			Host.MakePrefab(canvas);
			var model = Host.Asset<DoorModel>("Door", m => { m.DoorKey = keycard; m.EffectCanvas = canvas; m.DoorOpenSound = new AudioClip { length = 0.1f }; });
			var go = new GameObject("Door");
			foreach (string part in new[] { "PoleLeft", "DoorVisual", "PoleRight" })
			{
				var child = new GameObject(part);
				child.transform.SetParent(go.transform);
				var mesh = new GameObject(part + "Mesh").AddComponent<MeshRenderer>();
				mesh.materials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
				mesh.transform.SetParent(child.transform);
			}
			// The middle part is the door visual, and its collider blocks the way while the door
			// is shut.
			go.transform.GetChild(1).gameObject.AddComponent<BoxCollider>();
			door = go.AddComponent<DoorView>();
			door.Model = model;
			door.DoorVisual = go.transform.GetChild(1).gameObject;
		});
		// Fresh progress, so only the abilities each case adds are held.
		PlayerProgress.CurrentProgress = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion);
		Target player = NewTarget();
		var courier = new GameObject("Courier", typeof(SphereCollider)).AddComponent<Courier>();
		// Cases: nothing, the wrong ability on the player, the wrong card on the courier, the
		// keycard on the player, the keycard on the courier.
		foreach (var (onPlayer, onCourier, opens) in new[] { ("", "", false), ("ABILITY_HACK", "", false), ("", "Other", false), ("ABILITY_KEYCARD", "", true), ("", "Keycard", true) })
		{
			// Each case starts from a shut door.
			door.CloseDoor();
			PlayerProgress.CurrentProgress.Abilities.Clear();
			if (onPlayer != "") PlayerProgress.CurrentProgress.Abilities.Add(onPlayer);
			courier.MyKeyCards = onCourier == "" ? new System.Collections.Generic.List<AbilityModel>() : new System.Collections.Generic.List<AbilityModel> { onCourier == "Keycard" ? keycard : other };
			// The courier enters the trigger when it carries a card, and the player otherwise.
			door.OnTriggerEnter((onCourier == "" ? (Component)player : courier).GetComponent<Collider>());
			Assert.Equal(opens, door.IsDoorOpen);
			// The blocking collider is off exactly when the door is open.
			Assert.Equal(!opens, door.DoorVisual.GetComponent<Collider>().enabled);
		}
		foreach (Component c in new Component[] { player, courier }) UnityEngine.Object.DestroyImmediate(c.gameObject);

		// The panel's depth: 1 shut, 0 open; it turns back from where it stands.
		AbilityTests.Playing.Begin();
		// The depths fit a full stroke of 0.2 s. 0.1 s of opening from 1 leaves 0.5, and 0.5 s of
		// closing from there ends shut at 1. From an open 0, 0.1 s of closing gives 0.5 again, and
		// opening then ends at 0.
		foreach (var (open, seconds, depth) in new[] { (true, 0.1f, 0.5f), (false, 0.5f, 1f), (true, 0.5f, 0f), (false, 0.1f, 0.5f), (true, 0.5f, 0f) })
		{
			if (open) door.OpenDoor(true); else door.CloseDoor();
			Host.Run(seconds);
			Assert.Equal(depth, door.DoorVisual.transform.localScale.z, 2);
		}
		UnityEngine.Object.DestroyImmediate(door.gameObject);
	}
}
