/*
 * Tests abilities and the level objects they act on, in two halves. The first half writes command
 * scripts, runs them through StartProgram.FromMenu and checks the output log, using InOrder for
 * lines that must come in sequence and plain asserts for lines that must appear once or not at
 * all. Owning writes a save into a new data folder so that a run starts with given abilities, and
 * Saved reads that save back after the run. The second half builds scenes in process with Host,
 * using the Node, Scene, Model, Platform and Turner helpers. It drives the views directly, and
 * Playing supplies the game state and managers that the actors read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;
using Xunit;
using Type = Evdarel.AbilityModel.AbilityTypeEnum;

/// <summary>
/// Each test is independent. Every in-process test registers its own scene index, and script tests
/// that need a save get a new data folder from Owning or NewDataDir.
/// </summary>
public class AbilityTests
{
	/// <summary>
	/// Runs once, before the class is first used, and points GAME_DATA_DIR at a new data folder.
	/// </summary>
	static AbilityTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>Into level 1 and east to Node_Ability, past the terminal access pickup's info screen.</summary>
	const string ToAbility = "swipe up; wait 1.5; swipe up; wait 1.5; swipe right; wait 1.5; swipe right; wait 1.5; click PickupContinueButton; wait 1; ";

	/// <summary>
	/// Appends one swipe followed by a 1.5 second wait for the move to finish. For example,
	/// Step("down") gives "swipe down; wait 1.5; ".
	/// </summary>
	static string Step(string direction) { return "swipe " + direction + "; wait 1.5; "; }

	/// <summary>
	/// Opens the wheel, picks the ability and waits a second. With a target it also touches that
	/// target and waits three seconds. Without one, as in Use("WARP"), the script never touches
	/// anything, so the ability is left to act on the player.
	/// </summary>
	static string Use(string ability, string target = null) { return "click AbilityButton; click Ability_" + ability + "; wait 1; " + (target != null ? "touch " + target + "; wait 3; " : ""); }

	/// <summary>A data folder whose save owns the given abilities.</summary>
	static string Owning(params Type[] abilities)
	{
		// The folder is new, so the save written below is the only one in it.
		string dir = StartProgram.NewDataDir();
		// HasPlayed is set so that the menu treats the save as an existing game.
		var save = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true };
		// The saved names are "ABILITY_" plus the enum name, so Type.WARP becomes "ABILITY_WARP".
		// This matches the names that AbilityTests reads back with Saved.
		save.Abilities.AddRange(abilities.Select(a => "ABILITY_" + a));
		// Slot 0's file name here must match the one that Saved reads.
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), save);
		return dir;
	}

	/// <summary>
	/// Reads back the file that Owning writes, after a run has updated it.
	/// </summary>
	static PlayerProgressData Saved(string dir) { return (PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg")); }

	// ---- jobs, through the start program

	[Fact]
	public void APickedUpAbilityIsSavedShownAndUsableOnTheWheelAfterARestart()
	{
		// The first run starts with no abilities. Clicking the wheel button before the pickup must
		// fail, and its error line is the first one expected.
		string dir = StartProgram.NewDataDir();
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "click AbilityButton; click Ability_TERMINAL_ACCESS; click AbilityCloseButton; "
			+ "swipe up; wait 1.5; swipe up; wait 1.5; swipe right; wait 1.5; swipe right; wait 1.5; state; texts", dir);
		// The error comes before the pickup in the expected order, which shows that the wheel
		// button was locked until the ability was collected.
		StartProgram.InOrder(first, "error: no active, interactable button named 'Ability_TERMINAL_ACCESS'", "state: GAME_SCREEN", "node: Node_PickupGate",
			"collected: Collectable_TerminalAccess", "state: PICKUPINFO_SCREEN", "PickupTitle: New ability", "PickupDescription: Use a terminal to move platforms.");
		// The pickup is saved at once, without leaving the level.
		Assert.Equal(new[] { "ABILITY_TERMINAL_ACCESS" }, Saved(dir).Abilities);

		// The second run continues the same folder's save, so the ability must be owned from the
		// start.
		string second = StartProgram.FromMenu("click ContinueButton; wait 1; click LoadContinueButton; wait 5.5; click AbilityButton; click Ability_TERMINAL_ACCESS; wait 0.5", dir);
		// "range shown" after the selection shows that the restored ability works and is not just
		// listed.
		StartProgram.InOrder(second, "scene loaded: 01_Level", "state: ABILITY_SCREEN", "state: GAME_SCREEN", "ability selected: ABILITY_TERMINAL_ACCESS", "range shown");
		// No error appears at all, unlike the first run, so the button is interactable after
		// loading.
		Assert.DoesNotContain("error:", second);
	}

	[Fact]
	public void AFoundSecretCountsInTheLevelStatsAndTheJournalAndIsNotPlacedAgainAfterLeavingByThePauseMenu()
	{
		string dir = StartProgram.NewDataDir();
		// Finds the secret, leaves by the pause menu's main-menu button, then reloads level 1 and
		// walks over the same node again.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("down") + "click SecretCloseButton; wait 1; click PauseButton; click JournalTab_Secrets; texts; "
			+ "click PauseMainMenuButton; click YesButton; wait 2; click LevelSelectButton; click Level_1; wait 1; texts; click DetailPlayButton; wait 1; click LoadContinueButton; wait 5.5; "
			+ ToAbility + Step("down") + "state", dir);
		// "SAVED GAME!" must come between the journal and the confirm screen, so leaving by the
		// pause menu saves the secret.
		StartProgram.InOrder(output, "collected: Collectable_Secret_1", "node: Node_Yard", "state: PAUSE_SCREEN", "JournalSecretTitle: A note from the yard", "SAVED GAME!",
			"state: CONFIRM_MAINMENU", "scene loaded: 00_START", "DetailSecrets: 1 / 3", "scene loaded: 01_Level", "node: Node_Yard", "state: GAME_SCREEN, scene: 01_Level, node: Node_Yard");
		// The first and last positions are equal, so the collect line appears exactly once and the
		// second walk over Node_Yard picks nothing up.
		Assert.Equal(output.IndexOf("collected: Collectable_Secret_1"), output.LastIndexOf("collected: Collectable_Secret_1"));
		// The first level's save lists secret text 0 as found.
		Assert.Equal(new[] { 0 }, Saved(dir).LevelInfo[0].FoundSecretTexts);
	}

	[Fact]
	public void TheWheelPausesAndSelectingMarksTheTargetsInRangeButNotAnAbilityNotOwnedOrOfNoUseHere()
	{
		// The save owns TERMINAL_ACCESS and WARP but not RUN. The RUN click must therefore fail,
		// and WARP is owned but fails where it is used.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("right") + Step("right") + "click AbilityButton; state; swipe left; wait 1; click Ability_RUN; "
			+ "click Ability_TERMINAL_ACCESS; wait 1; state; click AbilityButton; click Ability_WARP; state; wait 1; state",
			Owning(Type.TERMINAL_ACCESS, Type.WARP));
		// The swipe while the wheel is open is refused. WARP's failure plays its fail sound,
		// flashes its button and leaves the wheel open until the final wait.
		StartProgram.InOrder(output, "node: Node_GapNear", "state: ABILITY_SCREEN", "state: ABILITY_SCREEN, scene: 01_Level, node: Node_GapNear", "SWIPE NOT ALLOWED",
			"error: no active, interactable button named 'Ability_RUN'", "state: GAME_SCREEN", "marked: Terminal_Lift", "ability selected: ABILITY_TERMINAL_ACCESS", "range shown", "terminal line: Terminal_Lift",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_GapNear", "state: ABILITY_SCREEN", "sound: WARP_Fail", "flash: Ability_WARP",
			"state: ABILITY_SCREEN, scene: 01_Level, node: Node_GapNear", "state: GAME_SCREEN, scene: 01_Level, node: Node_GapNear");
		// Only Terminal_Lift is marked from this node. The other two terminals must not be.
		Assert.DoesNotContain("marked: Terminal_Archive", output);
		Assert.DoesNotContain("marked: Terminal_LiftBack", output);
		// The failed WARP never takes the player underground.
		Assert.DoesNotContain("player: underground", output);
	}

	[Fact]
	public void EachAbilityActsOnThePlayerOrItsTargetAndAFailedUsePlaysItsFailSound()
	{
		string dir = Owning(Type.RUN, Type.WARP, Type.CAMOUFLAGE, Type.GRAPPLINGHOOK, Type.TERMINAL_ACCESS, Type.TRUEINFORMATION);
		// The archive terminal is used twice. The first use activates it, and the second one,
		// after it is unmarked, must fail.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Use("TERMINAL_ACCESS", "Terminal_Archive") + Use("TERMINAL_ACCESS", "Terminal_Archive")
			+ Use("CAMOUFLAGE") + "swipe right; wait 0.2; " + Use("RUN") + "wait 2; " + Use("GRAPPLINGHOOK", "GrapplingPoint") + "wait 2; " + Use("WARP") + "wait 5; state", dir);
		// Each ability leaves its own trace in the log, in script order: camouflage on and off,
		// running to Node_Warp and on, the grapple camera and hook, then the warp underground and
		// out.
		StartProgram.InOrder(output, "node: Node_Ability", "marked: Terminal_Archive", "sound: Terminal_Activate", "unmarked: Terminal_Archive",
			"ability selected: ABILITY_TERMINAL_ACCESS", "sound: TERMINAL_ACCESS_Fail",
			"player: camouflaged", "player: no longer camouflaged", "ability selected: ABILITY_RUN", "node: Node_Warp", "player: running", "node: Node_GapNear",
			"marked: GrapplingPoint", "camera: VCam_Grapple", "hook: flying", "hook: gone", "node: Node_GapFar",
			"sound: Warp_Enter", "player: underground", "node: Node_Warp", "sound: Warp_Exit", "player: no longer underground", "state: GAME_SCREEN, scene: 01_Level, node: Node_Warp");
		// The search starts at the unmark line, and its needle begins with a newline so that it
		// only matches the start of a line. Without the newline, the text "unmarked:
		// Terminal_Archive" would itself match "marked: Terminal_Archive".
		Assert.DoesNotContain("\nmarked: Terminal_Archive", output.Substring(output.IndexOf("unmarked: Terminal_Archive")));
		Assert.DoesNotContain("ABILITY_TRUEINFORMATION", Saved(dir).Abilities);
	}

	[Fact]
	public void TerminalsDriveThePlatformAndTheBridgeInTheirGroupColourAndTheirNodesLinkWhereTheyStop()
	{
		// No data folder is passed here, and the script needs no owned abilities.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("right") + Step("right") + Step("right") + Step("right") + "look Platform_Lift; look Terminal_Lift; "
			+ Use("TERMINAL_ACCESS", "Terminal_Lift") + Use("TERMINAL_ACCESS", "Terminal_LiftBack") + "state; " + Use("TERMINAL_ACCESS", "Terminal_Lift") + Step("right")
			+ Step("right") + Use("TERMINAL_ACCESS", "Terminal_Bridge") + Step("up") + "state; look Bridge");
		// The platform and the lift terminal share the same orange glow, while the bridge glows
		// blue. The lift goes far, comes back near, then goes far again, and the state line shows
		// the player riding it.
		StartProgram.InOrder(output, "node: Node_Lift", "Platform_Lift at (20.0, 0.0, 8.0), facing 0, glow: LiftEmissive RGBA(1.000, 0.500, 0.000, 1.000)",
			"Terminal_Lift at (18.0, 0.0, 10.5), facing 0, glow: Terminal_LiftGroup RGBA(1.000, 0.500, 0.000, 1.000)",
			"sound: Terminal_Activate", "platform: Platform_Lift at Stop_LiftFar", "sound: Terminal_Activate", "platform: Platform_Lift at Stop_LiftNear",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_Lift, camera: VCam_Game at (20.0, 12.0, 0.0), player: riding Platform_Lift",
			"platform: Platform_Lift at Stop_LiftFar", "node: Node_GapFar", "node: Node_Bridge", "bridge: facing 0", "node: Node_BridgeEnd",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_BridgeEnd", "Bridge at (40.0, 0.0, 8.0), facing 0, glow: BridgeEmissive RGBA(0.000, 0.500, 1.000, 1.000)");
		// Node_GapFar is first logged only after the platform's first arrival at Stop_LiftFar, so
		// the far node links only once the platform has stopped there.
		Assert.True(output.IndexOf("node: Node_GapFar") > output.IndexOf("platform: Platform_Lift at Stop_LiftFar"));
	}

	[Fact]
	public void WalkingAgainstACratePushesItOnWhenTheNextNodeIsFreeElseThePlayerIsSentBack()
	{
		// Walks into the crate twice. The first push moves it on to Node_Push. The second finds
		// its way blocked, so the player is sent back.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("down") + "click SecretCloseButton; wait 1; " + Step("right") + "state; look Crate_A; " + Step("right") + "wait 1; state; look Crate_A");
		// The crate's logged position is the same before and after the failed push, and the player
		// is still at Node_CrateA.
		StartProgram.InOrder(output, "node: Node_Yard", "node: Node_CrateA", "crate: Crate_A at Node_Push", "state: GAME_SCREEN, scene: 01_Level, node: Node_CrateA",
			"Crate_A at (16.0, 0.0, 4.0)", "sound: Crate_MoveFail", "node: Node_CrateA", "state: GAME_SCREEN, scene: 01_Level, node: Node_CrateA", "Crate_A at (16.0, 0.0, 4.0)");
		// The player never enters the node that the crate was pushed onto.
		Assert.DoesNotContain("node: Node_Push", output);
	}

	/// <summary>From level 1's start west through the enemy branch to Node_CameraHall, then north to Node_DoorFront.</summary>
	static readonly string ToCameraHall = Step("up") + Step("up") + Step("left") + Step("left") + Step("left") + Step("left"), ToDoorFront = ToCameraHall + Step("up") + Step("up") + Step("up");

	/// <summary>The enemies command's lines of the enemies hacked, and of the one named.</summary>
	static string[] Enemies(string output, string which) { return output.Split('\n').Where(l => which == "hacked" ? l.EndsWith(", hacked") : l.StartsWith(which + ": ")).ToArray(); }

	[Fact]
	public void AHackedSentinelCameraOrDroneStopsWalkingAndSeeingForItsTime()
	{
		// Hacks the patrol sentinel, then tries the camera, which is off the screen from there. It
		// then walks back to the camera hall to hack the camera, steps into its sight, and finally
		// hacks the drone.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToDoorFront + Use("HACK") + "touch Sentinel_Patrol; touch SecurityCamera; enemies; wait 1; enemies; " + Step("down") + Step("down") + Step("down")
			+ Use("HACK") + "touch SecurityCamera; enemies; " + Step("down") + "state; " + Step("up") + Step("left") + Use("HACK") + "touch Drone; enemies; wait 1; enemies", Owning(Type.HACK));
		// Stepping into Node_CameraSight while the camera is hacked leads to a normal game state,
		// not a death.
		StartProgram.InOrder(output, "node: Node_DoorFront", "marked: Sentinel_Patrol", "sound: HACK_Success", "error: 'SecurityCamera' is off the screen", "node: Node_CameraHall", "marked: SecurityCamera", "sound: HACK_Success",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_CameraSight", "node: Node_DroneHall", "marked: Drone", "sound: HACK_Success");
		string[] hacked = Enemies(output, "hacked");
		// Lines are listed in call order: two for the patrol, one for the camera and two for the
		// drone. That makes index 3 the first drone line and index 4 the second.
		Assert.Equal(new[] { "Sentinel_Patrol", "Sentinel_Patrol", "SecurityCamera", "Drone", "Drone" }, hacked.Select(l => l.Substring(0, l.IndexOf(':'))));
		// Each hacked actor's line is unchanged one second later, so it has neither moved nor
		// turned.
		Assert.Equal((hacked[0], hacked[3]), (hacked[1], hacked[4]));
		Assert.DoesNotContain("DIE_SCREEN", output);
	}

	[Fact]
	public void ACameraHackedAgainWhileItsSightComesBackSeesNothing()
	{
		// Waits 1.1 seconds after the first hack so that the hack ends, then hacks the camera
		// again before walking into its sight.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToCameraHall + Use("HACK", "SecurityCamera") + "wait 1.1; click AbilityButton; click Ability_HACK; touch SecurityCamera; " + Step("down") + "state", Owning(Type.HACK));
		// HACK_End between the two successes shows that the second hack came after the first one
		// had run out.
		StartProgram.InOrder(output, "node: Node_CameraHall", "sound: HACK_Success", "sound: HACK_End", "sound: HACK_Success", "state: GAME_SCREEN, scene: 01_Level, node: Node_CameraSight");
		Assert.DoesNotContain("DIE_SCREEN", output);
	}

	[Fact]
	public void ADistractedSentinelTurnsToThePointBeyondItStaysForItsTimeAndTurnsBack()
	{
		// Lists the enemies once before the distraction, then three times: at 1, 3.5 and 5 seconds
		// after it.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToDoorFront + "enemies; " + Use("DISTRACT") + "touch Sentinel_Courier; wait 1; enemies; wait 2.5; enemies; wait 1.5; enemies", Owning(Type.DISTRACT));
		StartProgram.InOrder(output, "ability selected: ABILITY_DISTRACT", "marked: Sentinel_Courier", "sound: DISTRACT_Success", "ability unselected");
		string[] courier = Enemies(output, "Sentinel_Courier");
		// Before the distraction the courier stands at its post and faces south.
		Assert.Equal("Sentinel_Courier: at (-18.0, 0.0, 22.6) facing 180, node Courier_PostSouth", courier[0]);
		// At 1 and 3.5 seconds the lines are the same, so the courier holds its new place and
		// facing for that time.
		Assert.Equal(courier[1], courier[2]);
		// Touched at (-18, 21.6) from Node_DoorFront (-16, 20), it looks at (-20, 23.2), 309 degrees from north.
		Assert.StartsWith("Sentinel_Courier: at (-18.0, 0.0, 21.6) facing 309", courier[1]);
		// At 5 seconds it faces south again.
		Assert.Contains("facing 180", courier[3]);
		// The first 40 characters cover the name and the position up to the word "facing". They
		// differ, so the courier has also moved back since the 3.5 second check.
		Assert.NotEqual(courier[2].Substring(0, 40), courier[3].Substring(0, 40));
	}

	[Fact]
	public void ThePickedUpKeycardShowsOnTheWheelAndOpensTheDoor()
	{
		// The wheel's keycard button is clicked before and after the pickup. Only the first click
		// may fail.
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "click AbilityButton; click Ability_KEYCARD; click AbilityCloseButton; " + Step("up") + Step("up") + Step("left") + Step("left") + Step("down")
			+ "texts; click PickupContinueButton; wait 1; click AbilityButton; click Ability_KEYCARD; click AbilityCloseButton; " + Step("up") + Step("left") + Step("left") + Step("up") + Step("up") + Step("up") + Step("up") + "state");
		StartProgram.InOrder(output, "error: no active, interactable button named 'Ability_KEYCARD'", "collected: Collectable_Keycard", "state: PICKUPINFO_SCREEN",
			"PickupDescription: Opens the doors that ask for it.", "state: ABILITY_SCREEN", "node: Node_DoorFront", "node: Node_DoorBack", "state: GAME_SCREEN, scene: 01_Level, node: Node_DoorBack");
		// There is exactly one error line, the one from the click before the pickup.
		Assert.Single(output.Split('\n'), l => l.StartsWith("error:"));
		Assert.DoesNotContain("DIE_SCREEN", output);
	}

	// ---- the rules under them, in-process

	[Fact]
	public void AnAbilityIsOwnedByItsNameInTheSaveAndItsWheelButtonIsLockedUntilThen()
	{
		// Each in-process test registers and loads its own empty scene first, so objects from
		// other tests are not in it.
		Host.RegisterScene(64, "TestWheel", null);
		Host.LoadFirstScene(64);
		// Starts from empty progress, so nothing is owned yet.
		PlayerProgress.CurrentProgress = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion);
		AbilityModel warp = Host.Asset<AbilityModel>("AbilityModel_WARP", a => { a.AbilityName = "ABILITY_WARP"; a.MyAbility = Type.WARP; a.AbilityColor = Color.green; });
		var probe = new GameObject("Probe");
		// The player object stays inactive, so only the HasAbility calls below run on its
		// PlayerView.
		probe.SetActive(false);
		PlayerView player = probe.AddComponent<PlayerView>();
		Button button = null;
		Image icon = null;
		// Host.Build runs this code with the test scene loaded, so the checker on the button takes
		// part in that scene's start.
		Host.Build(() =>
		{
			button = new GameObject("Ability_WARP").AddComponent<Button>();
			button.gameObject.AddComponent<Image>();
			icon = new GameObject("Icon").AddComponent<Image>();
			icon.transform.SetParent(button.transform);
			AbilityProgressChecker checker = button.gameObject.AddComponent<AbilityProgressChecker>();
			checker.AbilityToCheck = warp;
			checker.MyButton = button;
		});
		// Checks ownership four ways: through PlayerProgress, and through the player by model, by
		// enum and by name. All four must agree.
		Func<bool[]> owned = () => new[] { PlayerProgress.HasAbility(warp), player.HasAbility(warp), player.HasAbility(Type.WARP), player.HasAbility("ABILITY_WARP") };

		Assert.Equal(new[] { false, false, false, false }, owned());
		Assert.False(button.interactable);
		// A locked button shows its icon in the ability's colour, with the button image faded to
		// alpha 0.2.
		Assert.Equal((Color.green, 0.2f), (icon.color, button.GetComponent<Image>().color.a));
		// Saving the ability changes the button too, with no new build, so the checker follows the
		// progress as it changes.
		PlayerProgress.SaveAbility(warp);
		Assert.Equal(new[] { true, true, true, true }, owned());
		Assert.True(button.interactable);
		Assert.Equal(1f, button.GetComponent<Image>().color.a);
		// Owning WARP does not make any other ability owned.
		Assert.False(player.HasAbility(Type.KEYCARD));
		PlayerProgress.RemoveAbility(warp);
		Assert.False(player.HasAbility(Type.WARP));
		Assert.False(button.interactable);
	}

	/// <summary>
	/// One node model is shared by every node built here. Only its line material is set.
	/// </summary>
	static readonly NodeModel Nodes = Host.Asset<NodeModel>("NodeModel_Test", m => m.LineMaterial = new Material(Shader.Find("Standard")));

	/// <summary>
	/// Builds a node on layer 9 at ground height with a sphere collider of radius 0.8 and no
	/// connections. Layer 9 is the layer that the platform test's DynamicNodeLayerMask, 1 &lt;&lt;
	/// 9, searches.
	/// </summary>
	internal static NodeView Node(string name, float x, float z)
	{
		var go = new GameObject(name) { layer = 9 };
		go.transform.position = new Vector3(x, 0f, z);
		go.AddComponent<SphereCollider>().radius = 0.8f;
		NodeView node = go.AddComponent<NodeView>();
		node.Model = Nodes;
		node.myTransform = go.transform;
		node.ConnectedNodes = new List<NodeView>();
		return node;
	}

	/// <summary>A test scene with the nodes and actors that the given code builds, all woken together.</summary>
	internal static void Scene(int index, Action build)
	{
		// Each test passes its own index, so the name "TestActors" plus the index differs from
		// test to test.
		Host.RegisterScene(index, "TestActors" + index, null);
		Host.LoadFirstScene(index);
		Host.Build(build);
	}

	/// <summary>An actor model with the timer canvas and the move sound that its view needs.</summary>
	internal static T Model<T>(Action<T> set) where T : ActorModel
	{
		// Builds the asset named after the model type. Its effect canvas prefab holds a Frame, and
		// a Timer with an Image named Fill. Its move sound is a one-second clip. The caller's set
		// runs last, so it can override either of these.
		return Host.Asset<T>(typeof(T).Name, m =>
		{
			var canvas = new GameObject("EffectCanvas");
			new GameObject("Frame").transform.SetParent(canvas.transform);
			var timer = new GameObject("Timer");
			timer.transform.SetParent(canvas.transform);
			new GameObject("Fill").AddComponent<Image>().transform.SetParent(timer.transform);
			m.EffectCanvas = Host.MakePrefab(canvas);
			m.FadableSound = new AudioClip { name = "Move", length = 1f };
			set(m);
		});
	}

	/// <summary>
	/// Two nodes count as linked only when each one has a connection to the other.
	/// </summary>
	static bool Linked(NodeView a, NodeView b) { return a.Connections.Any(c => c.targetNode == (INode)b) && b.Connections.Any(c => c.targetNode == (INode)a); }

	[Fact]
	public void APlatformLinksItsNodesToTheAllowedNodesNearItsStopAndUnlinksThemWhenItLeaves()
	{
		// The platform sits at x = 4 with a node on it. Near (x = 0) is 4 units away, within the
		// 4.5 limit, and Far (x = 12) is 8 away. NotAllowed at (4, 4) is also 4 away, but it is
		// not in AllowedNodes.
		NodeView near = null, far = null, other = null, onPlatform = null;
		MovableObjectView platform = null;
		Scene(65, () =>
		{
			near = Node("Near", 0f, 0f);
			far = Node("Far", 12f, 0f);
			other = Node("NotAllowed", 4f, 4f);
			var go = new GameObject("Platform");
			go.transform.position = new Vector3(4f, 0f, 0f);
			onPlatform = Node("OnPlatform", 4f, 0f);
			// The platform's node is a child of the platform, so it moves with it.
			onPlatform.transform.SetParent(go.transform);
			platform = go.AddComponent<MovableObjectView>();
			platform.Model = Model<MovableObjectModel>(m => { m.MaxDistanceForDynamicConnection = 4.5f; m.DynamicNodeLayerMask = 1 << 9; });
			platform.StartNode = Node("Stop", 4f, 0f);
			platform.Path = new[] { platform.StartNode };
			platform.DynamicNodesOnMovable = new List<NodeView> { onPlatform };
			platform.AllowedNodes = new List<NodeView> { near, far };
		});
		// The connection check is not public, so it is called through reflection.
		MethodInfo check = typeof(MovableObjectView).GetMethod("CheckForDynamicConnection", BindingFlags.Instance | BindingFlags.NonPublic);

		// At x = 4 only Near is both close enough and allowed, so only Near links.
		check.Invoke(platform, null);
		Assert.Equal((true, false, false), (Linked(onPlatform, near), Linked(onPlatform, far), Linked(onPlatform, other)));
		// At x = 8 the platform's node is 8 units from Near and 4 from Far, so Near unlinks and
		// Far links.
		platform.transform.position = new Vector3(8f, 0f, 0f);
		check.Invoke(platform, null);
		Assert.Equal((false, true, false), (Linked(onPlatform, near), Linked(onPlatform, far), Linked(onPlatform, other)));
		// Leaving also removes Near's own connection back to the platform's node, not just the
		// platform side.
		Assert.Empty(near.Connections);
		// After the move, the platform node's ConnectedNodes holds only Far, with nothing left
		// over from Near.
		Assert.Equal(new[] { far }, onPlatform.ConnectedNodes);
	}

	[Fact]
	public void ANodeClearingItsConnectionsUnlinksItsNeighboursTooThroughABackConnection()
	{
		NodeView a = null, b = null;
		// Only A lists B. SetUpNodes then links both ways, so B also holds a connection back to A.
		Scene(71, () => { a = Node("A", 0f, 0f); b = Node("B", 4f, 0f); a.ConnectedNodes.Add(b); });
		// Only A is set up. Its SetUpNodes is what gives B the back connection that B then clears.
		a.SetUpNodes();
		b.ClearAllConnections();
		// The sum is zero only if A's side was removed as well, through the back connection that B
		// held.
		Assert.Equal(0, a.Connections.Count + b.Connections.Count + b.ConnectedNodes.Count);
	}

	/// <summary>A GameView that only answers the game's state, so actors run without the scenes that a real one loads; with the
	/// managers that actors ask.</summary>
	internal class Playing : GameView
	{
		/// <summary>
		/// The object stays inactive, so Unity does not run the Awake or Start of components added
		/// to it.
		/// </summary>
		internal static Playing Begin()
		{
			var go = new GameObject("Playing");
			go.SetActive(false);
			var game = go.AddComponent<Playing>();
			// The controller must be set before Enter, because Enter writes its CurrentState.
			game.Controller = new GameController();
			game.Enter(GameController.State.GAME_SCREEN);
			// Actors that look up GameView.Instance find this object, along with the debug and
			// actor managers set next.
			Instance = game;
			DebugManager.Instance = go.AddComponent<DebugManager>();
			ActorManager.Instance = new GameObject("ActorManager").AddComponent<ActorManager>();
			return game;
		}

		/// <summary>
		/// Changes only the state, with no screen or scene changes. Tests call it to pause or
		/// resume actors.
		/// </summary>
		internal void Enter(GameController.State state) { Controller.CurrentState = state; }
	}

	/// <summary>
	/// A linear 0-to-1 curve, so timed moves advance evenly and times can be worked out from speed
	/// alone.
	/// </summary>
	static readonly AnimationCurve Linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	/// <summary>
	/// Places the platform on its first path node and makes it ping-pong. The dynamic and allowed
	/// node lists are one shared empty list, so no node links are made.
	/// </summary>
	static MovableObjectView Platform(string name, MovableObjectModel model, params NodeView[] path)
	{
		var go = new GameObject(name);
		go.transform.position = path[0].transform.position;
		MovableObjectView platform = go.AddComponent<MovableObjectView>();
		platform.Model = model;
		platform.StartNode = path[0];
		platform.Path = path;
		platform.PathType = MovableObjectView.PathTypeEnum.PINGPONG;
		platform.DynamicNodesOnMovable = platform.AllowedNodes = new List<NodeView>();
		platform.SyncedElevators = new List<MovableObjectView>();
		return platform;
	}

	[Fact]
	public void AnAutoMovingPingPongPlatformWaitsAtEachEndAndStopsAtEveryNodeInTurnAndOneOfASingleNodeStaysPut()
	{
		NodeView[] stops = null;
		MovableObjectView platform = null, single = null, switched = null;
		Scene(68, () =>
		{
			stops = new[] { Node("A", 0f, 0f), Node("B", 4f, 0f), Node("C", 8f, 0f) };
			// Nodes are 4 apart and the speed is 8, so each leg takes 0.5 seconds. AutoMove makes
			// the platform start by itself once the game starts.
			platform = Platform("Platform", Model<MovableObjectModel>(m => { m.AutoMove = true; m.NodeWaitDuration = 1f; m.NodeMoveSpeed = 8f; m.NodeMoveEasing = Linear; }), stops);
			// Both driven platforms share a model without AutoMove, so they move only when told
			// to.
			MovableObjectModel driven = Model<MovableObjectModel>(m => { m.NodeMoveSpeed = 8f; m.NodeMoveEasing = Linear; });
			single = Platform("Single", driven, Node("D", 0f, 8f));
			switched = Platform("Switched", driven, Node("E", 0f, 12f), Node("F", 4f, 12f));
		});
		Playing.Begin();
		var reached = new List<(string, float)>();
		// Records each arrival's node name and time, so that both the order and the gaps can be
		// checked.
		platform.OnNodeReached += n => reached.Add((n.MyTransform.name, Time.time));
		Host.Frame();
		// GameStart is called after one frame, so the scene has started first.
		platform.GameStart();
		Host.Run(9f);
		// Starting at A, ping-pong runs B, C, B, A, B, C.
		Assert.Equal(new[] { "B", "C", "B", "A", "B", "C" }, reached.Take(6).Select(r => r.Item1));
		// Each leg of 4 units takes half a second; one leaving an end starts after the second's wait there.
		Assert.Equal(new[] { false, true, false, true, false }, reached.Skip(1).Take(5).Select((r, i) => r.Item2 - reached[i].Item2 > 1f));

		// A one-node path has nowhere to go, so the platform must stay at D. The two-node
		// platform, told to switch, must reach F within the second at 0.5 seconds per leg.
		single.GoPingPong();
		switched.SwitchIt();
		Host.Run(1f);
		Assert.Equal((new Vector3(0f, 0f, 8f), new Vector3(4f, 0f, 12f)), (single.transform.position, switched.transform.position));
	}

	static RotatableObjectView Turner(RotatableObjectModel model, params Vector3[] looks)
	{
		// Each target is an empty transform at the given point, and the turner turns to look at
		// them.
		RotatableObjectView turner = new GameObject("Turner").AddComponent<RotatableObjectView>();
		turner.Model = model;
		// The object initializer sets the position of the new object's own transform and then
		// reads that transform back.
		turner.RotationLookAt = looks.Select(at => new GameObject("LookAt") { transform = { position = at } }.transform).ToArray();
		turner.DynamicNodesOnMovable = turner.AllowedNodes = new List<NodeView>();
		// OnNodeReached is given its own UnityEvent, so the tests can count arrivals through a
		// listener.
		turner.OnNodeReached = new UnityEngine.Events.UnityEvent();
		return turner;
	}

	/// <summary>
	/// North, east and south of the origin, where each turner sits. Their facings are 0, 90 and
	/// 180.
	/// </summary>
	static readonly Vector3[] NorthEastSouth = { new Vector3(0f, 0f, 4f), new Vector3(4f, 0f, 0f), new Vector3(0f, 0f, -4f) };

	/// <summary>
	/// Rounds the Y angle and wraps 360 to 0. For example, 359.7 rounds to 360 and is reported as
	/// 0.
	/// </summary>
	static int Facing(Component c) { return Mathf.RoundToInt(c.transform.eulerAngles.y) % 360; }

	[Fact]
	public void AnAutoTurningObjectTurnsFirstToItsSecondTargetThenOnlyToTheLatestAndAResetStopsIt()
	{
		RotatableObjectView turner = null;
		// AutoMove with a one-second wait at each target, turning at speed 2.
		Scene(69, () => turner = Turner(Model<RotatableObjectModel>(m => { m.AutoMove = true; m.NodeWaitDuration = 1f; m.NodeMoveSpeed = 2f; m.NodeMoveEasing = Linear; }), NorthEastSouth));
		Playing game = Playing.Begin();
		int reached = 0;
		turner.OnNodeReached.AddListener(() => reached++);
		Host.Frame();
		turner.GameStart();
		Host.Run(0.7f);
		// After 0.7 seconds it already faces east (90), its second target, and has arrived once.
		Assert.Equal((90, 1), (Facing(turner), reached));
		// Half a second later it turns south; sent back east on the way, it arrives once.
		Host.Run(1f);
		turner.GoPrevious();
		Host.Run(0.8f);
		Assert.Equal((90, 2), (Facing(turner), reached));
		// Reset on its way south again, it stays as it is until the game starts again.
		Host.Run(1f);
		// The state leaves GAME_SCREEN before the reset, so the turner gets no new start from the
		// game.
		game.Enter(GameController.State.LEVELSTART_SCREEN);
		turner.ResetMe(true);
		// Records whatever facing the reset left, so the next check can show that it has not
		// turned since.
		int stopped = Facing(turner);
		Host.Run(2f);
		Assert.Equal((stopped, 2), (Facing(turner), reached));
		game.Enter(GameController.State.GAME_SCREEN);
		// Starting the game again brings it back to its first move, east, for a third arrival.
		turner.GameStart();
		Host.Run(0.7f);
		Assert.Equal((90, 3), (Facing(turner), reached));
	}

	[Fact]
	public void PingPongTurnsAnObjectOnAndASwitchTurnsItBetweenItsFirstTwoTargets()
	{
		RotatableObjectView turner = null, single = null;
		Scene(70, () =>
		{
			// This model has no AutoMove, so both turners move only when called.
			RotatableObjectModel model = Model<RotatableObjectModel>(m => { m.NodeMoveSpeed = 2f; m.NodeMoveEasing = Linear; });
			turner = Turner(model, NorthEastSouth);
			// Single gets only the east target.
			single = Turner(model, NorthEastSouth[1]);
		});
		Playing.Begin();
		Host.Frame();
		single.GoPingPong();
		turner.GoPingPong();
		Host.Run(0.7f);
		// After 0.7 seconds, ping-pong has turned it east, and its path type now reads PINGPONG.
		Assert.Equal((90, RotatableObjectView.PathTypeEnum.PINGPONG), (Facing(turner), turner.PathType));
		// The switch turns it to its first target, north, which is facing 0.
		turner.SwitchIt();
		Host.Run(0.7f);
		Assert.Equal(0, Facing(turner));
	}

	[Fact]
	public void ACrateMovesToTheNextNodeInThePushOnlyWhenThereIsOneAndNoActorStandsOnIt()
	{
		NodeView a = null, b = null, c = null, e = null;
		PushableView crate = null, blocker = null;
		BoxCollider pusher = null;
		Scene(66, () =>
		{
			a = Node("A", 0f, 0f);
			b = Node("B", 4f, 0f);
			c = Node("C", 8f, 0f);
			e = Node("E", 12f, 0f);
			// The nodes chain A-B-C-E, each 4 apart along x. The crate starts on B and the blocker
			// on E.
			a.ConnectedNodes.Add(b);
			b.ConnectedNodes.Add(c);
			c.ConnectedNodes.Add(e);
			PushableModel model = Model<PushableModel>(m => m.MoveFail = new AudioClip { name = "MoveFail" });
			foreach (NodeView on in new[] { b, e })
			{
				var go = new GameObject("Crate_" + on.name);
				go.transform.position = on.transform.position;
				new GameObject("Body").transform.SetParent(go.transform);
				PushableView view = go.AddComponent<PushableView>();
				view.Model = model;
				view.StartNode = on;
				if (on == b) crate = view; else blocker = view;
			}
		});
		// Every node is set up after the build, so the chain's connections are in place.
		foreach (NodeView n in new[] { a, b, c, e }) n.SetUpNodes();
		var actors = new GameObject("ActorManager").AddComponent<ActorManager>();
		ActorManager.Instance = actors;
		actors.RegisterActor(crate);
		actors.RegisterActor(blocker);
		// The pusher stays inactive, and its collider is passed straight to OnTriggerEnter rather
		// than relying on physics.
		var probe = new GameObject("Pusher");
		probe.SetActive(false);
		// The pusher carries a GrapplingNode.
		probe.AddComponent<GrapplingNode>();
		pusher = probe.AddComponent<BoxCollider>();
		Func<float, float, INode> push = (x, z) =>
		{
			// Before each push, the crate's transform is set onto its current node, so the next
			// push is measured from there.
			crate.transform.position = crate.CurrentPosition.MyTransform.position;
			probe.transform.position = new Vector3(x, 0f, z);
			crate.OnTriggerEnter(pusher);
			return crate.CurrentPosition;
		};

		// From x = 2.9, west of the crate on B, it moves on to C.
		Assert.Same(c, push(2.9f, 0f));
		// From the west again, now at C, the next node is E, where the blocker stands, so the
		// crate stays at C.
		Assert.Same(c, push(6.9f, 0f));
		// From the south of C, at z = -1.1, the chain has no node on the far side, so it stays.
		Assert.Same(c, push(8f, -1.1f));
		// From x = 9.1, east of C, it moves back to B.
		Assert.Same(b, push(9.1f, 0f));
	}

	[Fact]
	public void OnlyOneActorStaysHackedAtATimeAndAnUnmarkedOneIsNotHacked()
	{
		var actors = new PushableView[3];
		Scene(67, () =>
		{
			PushableModel model = Model<PushableModel>(m => { });
			for (int i = 0; i < actors.Length; i++)
			{
				actors[i] = new GameObject("Actor" + i).AddComponent<PushableView>();
				actors[i].Model = model;
				actors[i].StartNode = Node("Node" + i, 4f * i, 0f);
			}
		});
		ActorManager.Instance = new GameObject("ActorManager").AddComponent<ActorManager>();
		// A plain object is registered under UIWorldMarker before the actors start and get
		// markers.
		Host.RegisterResource("UIWorldMarker", new GameObject("Marker"));
		foreach (PushableView a in actors) a.Start();
		// Only actors 0 and 1 are marked. Actor 2 never is.
		actors[0].ShowMarker(Color.green);
		actors[1].ShowMarker(Color.green);
		var probe = new GameObject("Player");
		probe.SetActive(false);
		PlayerView player = probe.AddComponent<PlayerView>();
		AbilityModel hack = Host.Asset<AbilityModel>("AbilityModel_HACK", a => a.MyAbility = Type.HACK);
		// Each use hacks one actor with a HACK model, through the player's UseAbility and without
		// a selection.
		Func<int, bool> use = i => player.UseAbility(actors[i], hack, false);
		Func<bool[]> hacked = () => actors.Select(a => a.IsHacked).ToArray();

		Assert.True(use(0));
		Assert.Equal(new[] { true, false, false }, hacked());
		// Hacking actor 1 unhacks actor 0.
		Assert.True(use(1));
		Assert.Equal(new[] { false, true, false }, hacked());
		// Actor 2 is not marked, so the use fails and actor 1 stays the only hacked one.
		Assert.False(use(2));
		Assert.Equal(new[] { false, true, false }, hacked());
	}

	[Fact]
	public void AnAbilityCoolsDownForASecondAfterItsUse()
	{
		Host.RegisterScene(40, "TestEmpty", null);
		Host.LoadFirstScene(40);
		var probe = new GameObject("Player");
		probe.SetActive(false);
		PlayerView player = probe.AddComponent<PlayerView>();
		// The use has no target, yet the cooldown still begins.
		player.UseAbility(null, Host.Asset<AbilityModel>("AbilityModel_KEYCARD", a => a.MyAbility = Type.KEYCARD), false);
		Assert.True(player.CoolingDown);
		// 1.1 seconds is just past the one-second cooldown.
		Host.Run(1.1f);
		Assert.False(player.CoolingDown);
	}

	[Fact]
	public void ACameraUnhackedWhileItsSightFadesGetsItAllBack()
	{
		CameraView camera = null;
		Scene(72, () =>
		{
			// Playing is begun inside the build, so the camera starts with a game state and
			// managers in place.
			Playing.Begin();
			var go = new GameObject("Camera");
			camera = go.AddComponent<CameraView>();
			// The camera watches 3.5 units, and its sway uses the linear curve.
			camera.Model = Model<CameraModel>(m => { m.WatchDistance = 3.5f; m.SwayTransitionEasing = Linear; });
			camera.VisualRotation = new GameObject("Head").transform;
			camera.VisualRotation.SetParent(go.transform);
		});
		// Hacks the camera, lets its sight start to fade for 0.2 seconds, then unhacks it.
		camera.HackMe(true);
		Host.Run(0.2f);
		camera.UnhackMe();
		Host.Run(1f);
		// After a second, the runtime model's WatchDistance is back to the full 3.5 from the
		// model.
		Assert.Equal(3.5f, camera.runtimeModel.WatchDistance);
	}
}
