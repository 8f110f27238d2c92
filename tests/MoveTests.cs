/*
 * Tests how the player moves between level nodes, what node effects do to it, and how level
 * progress is stored. Some tests script a whole game run: they pass StartProgram.FromMenu a
 * command string that starts with LevelTests.IntoLevel and goes on with swipes, taps and waits,
 * then match fragments of the printed output in order. The other tests build components on
 * inactive GameObjects through Asleep and call the movement and effect rules directly. The static
 * constructor points GAME_DATA_DIR at a fresh folder before any test here runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evdarel;
using UnityEngine;
using Utils.Helpers;
using Xunit;

public class MoveTests
{
	static MoveTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>
	/// Swipes("right", 3) yields three "swipe right; wait 1.5; " steps, so each swipe gets 1.5 s to
	/// finish its move before the next one starts.
	/// </summary>
	static string Swipes(string direction, int count) { return string.Concat(Enumerable.Repeat("swipe " + direction + "; wait 1.5; ", count)); }

	[Fact]
	public void SwipesAndTapsMoveThePlayerAlongItsConnections()
	{
		// By the expected output, swipe up from Node_Left leads nowhere, so the first state line
		// still shows Node_Left. The tap at 960 837 then moves the player from Node_Start to
		// Node_Up. The swipe pairs 0.3 s apart give a new direction while a move is still running.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "swipe right; wait 1.5; swipe left; wait 1.5; swipe left; wait 1.5; swipe up; wait 1.5; state; "
			+ "swipe right; wait 1.5; tap 960 837; wait 1.5; swipe down; wait 1.5; swipe right; wait 0.3; swipe right; wait 3; "
			+ "swipe left; wait 0.3; swipe right; wait 2; state; swipe left; wait 0.3; swipe left; tap 100 100; wait 3; state");
		StartProgram.InOrder(output, "node: Node_Right\n", "node: Node_Start\n", "node: Node_Left\n", "state: GAME_SCREEN, scene: 01_Level, node: Node_Left,",
			"node: Node_Start\n", "node: Node_Up\n", "node: Node_Start\n", "node: Node_Right\n", "node: Node_Right2\n",
			"node: Node_Right2\n", "state: GAME_SCREEN, scene: 01_Level, node: Node_Right2,", "node: Node_Right\n", "state: GAME_SCREEN, scene: 01_Level, node: Node_Right,");
		string stopped = output.Substring(output.IndexOf("node: Node_Right2\n"));
		// From the first Node_Right2 arrival up to the state line, no Node_Right arrival may
		// appear: the left swipe followed 0.3 s later by a right one must turn the player back
		// before it reaches Node_Right.
		Assert.DoesNotContain("node: Node_Right\n", stopped.Substring(0, stopped.IndexOf("node: Node_Right2,")));
	}

	[Fact]
	public void EachNodeIsDiscoveredOnceAndDiscoveringAllShowsAllDiscovered()
	{
		// Level 2 with the dev-mode folder: the first texts shows 25%, and visiting Node_Path,
		// Node_Side and Node_Path again lifts it only to 75%, so the revisit adds nothing.
		// Reaching Node_Finish then brings the ALLDISCOVERED state.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(2) + "texts; swipe right; wait 1.5; swipe up; wait 1.5; swipe down; wait 1.5; texts; "
			+ "swipe right; wait 1.5; texts; click AllDiscoveredButton; state", LevelTests.DevModeDir());
		StartProgram.InOrder(output, "PathPercent: 25%", "node: Node_Path", "node: Node_Side", "node: Node_Path", "PathPercent: 75%",
			"state: ALLDISCOVERED", "node: Node_Finish", "AllDiscoveredText: All paths discovered!", "state: GAME_SCREEN");
	}

	[Fact]
	public void ACheckpointSavesTheLevelAndContinueStartsThereWithItsDiscoveredNodesAndCamera()
	{
		string dir = StartProgram.NewDataDir();
		// Five right swipes reach Node_Checkpoint, whose save must leave levelProgress_1_0.sg,
		// named for level 1 and slot 0.
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Swipes("right", 5) + "texts", dir);
		StartProgram.InOrder(first, "node: Node_Checkpoint", "camera: VCam_Alt", "SavingText: Saving...");
		Assert.True(File.Exists(Path.Combine(dir, "levelProgress_1_0.sg")));

		// A second program run on the same folder. The last expected fragment is the PathPercent
		// value read from the first run, so the continued level must report the same percentage.
		string second = StartProgram.FromMenu("click ContinueButton; wait 1; click LoadContinueButton; wait 1; state; texts", dir);
		StartProgram.InOrder(second, "scene loaded: 01_Level", "state: GAME_SCREEN", "Discovered Node from Lode", "Fading out!",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_Checkpoint, camera: VCam_Alt", System.Text.RegularExpressions.Regex.Match(first, @"PathPercent: \d+%").Value);
	}

	[Fact]
	public void ACameraNodeSwitchesTheLiveCameraAndBackOnLeaving()
	{
		// Three right swipes stop on Node_Camera with VCam_Top live; one more swipe, onto
		// Node_FadeOut, must hand the view back to VCam_Game.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Swipes("right", 3) + "state; swipe right; wait 1.5; state");
		StartProgram.InOrder(output, "node: Node_Camera", "camera: VCam_Top", "node: Node_Camera, camera: VCam_Top at (12.0, 20.0, -6.0)",
			"camera: VCam_Game", "node: Node_FadeOut", "node: Node_FadeOut, camera: VCam_Game at (16.0, 12.0, -8.0)");
	}

	[Fact]
	public void TheNodeEffectsAlongTheCorridorActOnThePlayer()
	{
		// Six right swipes bring the player into the corridor. After that, each step is checked
		// against one effect node in the expected list: fade out and in, hide, jump, auto run,
		// stop point, speed, sound, platform, sneak peek and state.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + Swipes("right", 6) + "swipe right; wait 1.5; state; swipe right; wait 0.5; state; wait 1; "
			+ "swipe right; wait 3; swipe right; wait 1.5; state; wait 1.5; swipe right; wait 1.5; state; swipe right; wait 1.5; state; drag 960 540 1460 540 1; state; "
			+ "swipe right; wait 1.5; swipe left; wait 0.3; state");
		StartProgram.InOrder(output, "Controller updated as INVISIBLE", "node: Node_FadeOut", "Controller updated as VISIBLE", "node: Node_FadeIn",
			"node: Node_Hide, camera: VCam_Alt at (28.0, 16.0, -12.0), player: hidden", "node: Node_Jump, camera: VCam_Alt", "player: Walking Jump",
			"node: Node_Jump\n", "node: Node_AutoRun\n", "node: Node_StopPoint\n", "node: Node_Speed\n", "play sound", "node: Node_Sound\n",
			"node: Node_Sound, camera: VCam_Alt at (48.0, 16.0, -12.0)\n",
			"node: Node_Platform, camera: VCam_Alt at (52.0, 16.0, -12.0), player: riding Platform",
			"state: SNEAKPEEK_STATE", "camera: VCam_SneakPeek", "state: SNEAKPEEK_STATE, scene: 01_Level, node: Node_SneakPeek, camera: VCam_SneakPeek at (56.0, 10.0, -8.0)",
			"node: Node_SneakPeek, camera: VCam_SneakPeek at (61.0, 10.0, -13.0)",
			"state: GAME_SCREEN", "state: SNEAKPEEK_STATE", "node: Node_State\n", "state: GAME_SCREEN", "state: GAME_SCREEN, scene: 01_Level, node: Node_SneakPeek");
	}

	[Fact]
	public void PauseFreezesTheLevelUntilResume()
	{
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "swipe right; wait 0.5; click PauseButton; state; wait 3; state; click ResumeButton; wait 2; state");
		StartProgram.InOrder(output, "state: PAUSE_SCREEN", "state: GAME_SCREEN", "node: Node_Right\n", "state: GAME_SCREEN, scene: 01_Level, node: Node_Right,");
		// Both state lines printed while paused must be identical, so the 3 s wait changed neither
		// the node nor the camera position.
		string[] paused = output.Split('\n').Where(l => l.StartsWith("state: PAUSE_SCREEN, scene")).ToArray();
		Assert.Equal(2, paused.Length);
		Assert.Equal(paused[0], paused[1]);
		// Node_Right must not be reached between the pause and the GAME_SCREEN line that the
		// resume click prints.
		Assert.DoesNotContain("node: Node_Right\n", output.Substring(0, output.IndexOf("state: GAME_SCREEN\n", output.IndexOf("state: PAUSE_SCREEN"))));
	}

	/// <summary>A player that is never woken, for the rules that only read its type and the node it came from.</summary>
	class ProbePlayer : PlayerView
	{
		/// <summary>
		/// Nearest and CameFrom expose PlayerView's getNearestConnection and lastNode to the tests.
		/// </summary>
		public INode Nearest(Dictionary<INode, Vector3> directions, Vector2 swipe) { return getNearestConnection(directions, swipe); }
		public void CameFrom(INode node) { lastNode = node; }
	}

	/// <summary>
	/// Counts calls instead of acting, so a test can see which of NodeEffect's gating rules let
	/// DoEffect and UndoEffect through.
	/// </summary>
	class CountingEffect : NodeEffect
	{
		public int Done, Undone;
		public override void ReallyDoEffect(IActor actor) { Done++; }
		public override void ReallyUndoEffect(IActor actor) { Undone++; }
	}

	/// <summary>
	/// The component sits on an inactive GameObject, so Unity runs none of its Awake or OnEnable
	/// code.
	/// </summary>
	static T Asleep<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void ASwipeGoesToTheConnectionNearestItsDirectionWithinSixtyDegrees()
	{
		var player = Asleep<ProbePlayer>("Probe");
		NodeView east = Asleep<NodeView>("East"), north = Asleep<NodeView>("North");
		// The expectations fit a comparison of the swipe with each direction's x and y. East (10,
		// 2) lies at about 11° and north (5, 10) at about 63°. Up (90°) is 27° from north. (1,
		// 1.2), at about 50°, is 13° from north and 39° from east. (1, -1.2), at about -50°, is
		// 61° from east, just over sixty, so nothing is chosen.
		var directions = new Dictionary<INode, Vector3> { { east, new Vector3(10f, 2f, 5f) }, { north, new Vector3(5f, 10f, -3f) } };
		Assert.Same(east, player.Nearest(directions, Vector2.right));
		Assert.Same(north, player.Nearest(directions, Vector2.up));
		Assert.Same(north, player.Nearest(directions, new Vector2(1f, 1.2f)));
		Assert.Null(player.Nearest(directions, Vector2.left));
		Assert.Null(player.Nearest(directions, new Vector2(1f, -1.2f)));
	}

	[Fact]
	public void AMoveThatOverridesTheRulesNeedsNoCurrentNodeAndANodeNoDecisionMatchesSetsNoParameters()
	{
		var actor = new ActorController<PlayerModel>();
		actor.SetUpTransform(new GameObject("Actor").transform);
		// The actor's only decision needs a VERTICAL node alignment, which east never gets, so no
		// parameter set is chosen.
		var vertical = new Evdarel.AnimatorDecision { Condition = new AnimatorCondition { NodeAlignment = NodeView.NodeAlignmentEnum.VERTICAL }, Decision = new AnimatorParameterSet() };
		actor.SetUpAnimatorDecisions(Host.Asset<AnimatorDecisionModel>("Decisions", m => m.AnimatorDecisionConfiguration = new List<Evdarel.AnimatorDecision> { vertical }));
		NodeView east = Asleep<NodeView>("East");
		east.myTransform = east.transform;
		east.transform.position = new Vector3(4f, 0f, 0f);

		// The override flag lets the move happen without a current node. East lies on +x of an
		// actor at the origin, so the actor turns to a yaw of 90°.
		actor.GoTo(east, true);
		Assert.Same(east, actor.CurrentPosition);
		Assert.Null(actor.NextSet);
		Assert.Equal(90f, actor.LookDir.eulerAngles.y, 3);
	}

	[Fact]
	public void ANodeEffectActsOnlyForItsActorsOnceIfSoFromItsNodesAndAtItsMoment()
	{
		Host.RegisterScene(47, "TestNodeEffects", null);
		Host.LoadFirstScene(47);
		var go = new GameObject("Node_Test");
		NodeView node = null;
		CountingEffect arrival = null, immediate = null, timed = null;
		// The arrival effect keeps the default NeedsArrivalToEnable; immediate turns it off; timed
		// turns it off as well and waits for position 0.5 along the move.
		Host.Build(() =>
		{
			node = go.AddComponent<NodeView>();
			node.Model = ScriptableObject.CreateInstance<NodeModel>();
			node.myTransform = go.transform;
			arrival = go.AddComponent<CountingEffect>();
			immediate = go.AddComponent<CountingEffect>();
			immediate.NeedsArrivalToEnable = false;
			timed = go.AddComponent<CountingEffect>();
			timed.NeedsArrivalToEnable = false;
			timed.LinearTriggerPos = 0.5f;
		});
		var player = Asleep<ProbePlayer>("Probe");
		NodeView from = Asleep<NodeView>("From"), other = Asleep<NodeView>("Other");

		// Each call runs only its own kind of effect: arrival for arrival, immediate for
		// immediate. Neither call runs timed, which is listed in TimedEffectsList instead. The
		// sentinel's arrival counts nothing.
		node.DoEffectOnArrival(player);
		node.DoEffectImmediately(player);
		node.DoEffectOnArrival(Asleep<SentinelView>("Sentinel"));
		Assert.Equal((1, 1, 0), (arrival.Done, immediate.Done, timed.Done));
		Assert.Equal(new NodeEffect[] { timed }, node.TimedEffectsList);

		// A triggered timed effect ignores further DoEffect calls until Untrigger, so three calls
		// count 2.
		timed.DoEffect(player, true);
		timed.DoEffect(player, true);
		timed.Untrigger();
		timed.DoEffect(player, true);
		Assert.Equal(2, timed.Done);

		// Arrival already ran once above, so with OnlyTriggerOnce set the next DoEffect is
		// refused. ResetMe lets one more call through and the last is refused again, which leaves
		// 2.
		arrival.OnlyTriggerOnce = true;
		arrival.DoEffect(player);
		arrival.ResetMe(true);
		arrival.DoEffect(player);
		arrival.DoEffect(player);
		Assert.Equal(2, arrival.Done);

		// Only a player whose lastNode is from passes. The calls after coming from other count
		// nothing; the pair after coming from from adds one Done and one Undone to the earlier 1
		// and 0.
		immediate.OnlyIfCommingFrom = new List<NodeView> { from };
		player.CameFrom(other);
		immediate.DoEffect(player);
		immediate.UndoEffect(player);
		player.CameFrom(from);
		immediate.DoEffect(player);
		immediate.UndoEffect(player);
		Assert.Equal((2, 1), (immediate.Done, immediate.Undone));
		UnityEngine.Object.DestroyImmediate(go);
	}

	[Fact]
	public void LevelProgressKeepsEachDiscoveredNodeOnceAndEachBuildingInOneVisibilityList()
	{
		// Node_A is added twice but stored once. The building goes invisible, then visible twice,
		// and must end up in the visible list only, and only once.
		var data = new LevelProgressData(1);
		foreach (string n in new[] { "Node_A", "Node_B", "Node_A" }) data.AddDiscoveredNode(n);
		var building = Asleep<BuildingFadeController>("Building");
		data.UpdateFadeController(building, false);
		Assert.Equal(new[] { "Building" }, data.InvisibleFadeControllers);
		data.UpdateFadeController(building, true);
		data.UpdateFadeController(building, true);
		data.SetLastCheckPoint("Node_B");

		// The data is written and read back through BinaryFileHelper, so the checks hold for the
		// stored form.
		string path = Path.Combine(StartProgram.NewDataDir(), "levelProgress.sg");
		BinaryFileHelper.WriteToFile(path, data);
		var read = (LevelProgressData)BinaryFileHelper.ReadFromFile(path);
		Assert.Equal(new[] { "Node_A", "Node_B" }, read.NodeData);
		Assert.Equal(new[] { "Building" }, read.VisibleFadeControllers);
		Assert.Empty(read.InvisibleFadeControllers);
		Assert.Equal("Node_B", read.LastCheckPoint);
	}
}
