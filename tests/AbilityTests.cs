using System;
using System.IO;
using System.Linq;
using Evdarel;
using UnityEngine;
using Utils.Helpers;
using Xunit;
using Type = Evdarel.AbilityModel.AbilityTypeEnum;

public class AbilityTests
{
	static AbilityTests() { Environment.SetEnvironmentVariable("GAME_DATA_DIR", StartProgram.NewDataDir()); }

	/// <summary>Into level 1 and east to Node_Ability, past the terminal access pickup's info screen.</summary>
	const string ToAbility = "swipe up; wait 1.5; swipe up; wait 1.5; swipe right; wait 1.5; swipe right; wait 1.5; click PickupContinueButton; wait 1; ";

	static string Step(string direction) { return "swipe " + direction + "; wait 1.5; "; }

	static string Use(string ability, string target = null) { return "click AbilityButton; click Ability_" + ability + "; wait 1; " + (target != null ? "touch " + target + "; wait 3; " : ""); }

	/// <summary>A data folder whose save owns the given abilities.</summary>
	static string Owning(params Type[] abilities)
	{
		string dir = StartProgram.NewDataDir();
		var save = new PlayerProgressData(PlayerProgress.CurrentSaveGameVersion) { HasPlayed = true };
		save.Abilities.AddRange(abilities.Select(a => "ABILITY_" + a));
		BinaryFileHelper.WriteToFile(Path.Combine(dir, "SaveGameReformatZ_0.sg"), save);
		return dir;
	}

	static PlayerProgressData Saved(string dir) { return (PlayerProgressData)BinaryFileHelper.ReadFromFile(Path.Combine(dir, "SaveGameReformatZ_0.sg")); }

	// ---- jobs, through the start program

	[Fact]
	public void APickedUpAbilityIsSavedShownAndUsableOnTheWheelAfterARestart()
	{
		string dir = StartProgram.NewDataDir();
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + "click AbilityButton; click Ability_TERMINAL_ACCESS; click AbilityCloseButton; "
			+ "swipe up; wait 1.5; swipe up; wait 1.5; swipe right; wait 1.5; swipe right; wait 1.5; state; texts", dir);
		StartProgram.InOrder(first, "error: no active, interactable button named 'Ability_TERMINAL_ACCESS'", "state: GAME_SCREEN", "node: Node_PickupGate",
			"collected: Collectable_TerminalAccess", "state: PICKUPINFO_SCREEN", "PickupTitle: New ability", "PickupDescription: Use a terminal to move platforms.");
		Assert.Equal(new[] { "ABILITY_TERMINAL_ACCESS" }, Saved(dir).Abilities);

		string second = StartProgram.FromMenu("click ContinueButton; wait 1; click LoadContinueButton; wait 5.5; click AbilityButton; click Ability_TERMINAL_ACCESS; wait 0.5", dir);
		StartProgram.InOrder(second, "scene loaded: 01_Level", "state: ABILITY_SCREEN", "state: GAME_SCREEN", "ability selected: ABILITY_TERMINAL_ACCESS", "range shown");
		Assert.DoesNotContain("error:", second);
	}

	[Fact]
	public void AFoundSecretCountsInTheLevelStatsAndIsNotPlacedAgainWhenTheLevelLoads()
	{
		string dir = StartProgram.NewDataDir();
		string first = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("down") + Step("up") + Step("left") + Step("left") + Step("down") + Step("down")
			+ Step("down") + "swipe down; wait 4", dir);
		StartProgram.InOrder(first, "collected: Collectable_Secret_1", "node: Node_Yard", "SAVED GAME!", "node: Node_Finish", "state: LOADED_CONFIRM");
		Assert.Equal(new[] { 0 }, Saved(dir).LevelInfo[0].FoundSecretTexts);

		string second = StartProgram.FromMenu("click LevelSelectButton; click Level_1; wait 1; texts; click DetailPlayButton; wait 1; click LoadContinueButton; wait 5.5; "
			+ ToAbility + Step("down") + "state", dir);
		StartProgram.InOrder(second, "DetailSecrets: 1 / 1", "scene loaded: 01_Level", "node: Node_Ability", "node: Node_Yard", "state: GAME_SCREEN, scene: 01_Level, node: Node_Yard");
		Assert.DoesNotContain("collected: Collectable_Secret_1", second);
	}

	[Fact]
	public void TheWheelPausesAndSelectingMarksTheTargetsInRangeButNotAnAbilityNotOwnedOrOfNoUseHere()
	{
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("right") + Step("right") + "click AbilityButton; state; swipe left; wait 1; click Ability_RUN; "
			+ "click Ability_TERMINAL_ACCESS; wait 1; state; click AbilityButton; click Ability_WARP; state; wait 1; state",
			Owning(Type.TERMINAL_ACCESS, Type.WARP));
		StartProgram.InOrder(output, "node: Node_GapNear", "state: ABILITY_SCREEN", "state: ABILITY_SCREEN, scene: 01_Level, node: Node_GapNear", "SWIPE NOT ALLOWED",
			"error: no active, interactable button named 'Ability_RUN'", "state: GAME_SCREEN", "marked: Terminal_Lift", "ability selected: ABILITY_TERMINAL_ACCESS", "range shown",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_GapNear", "state: ABILITY_SCREEN", "sound: WARP_Fail", "flash: Ability_WARP",
			"state: ABILITY_SCREEN, scene: 01_Level, node: Node_GapNear", "state: GAME_SCREEN, scene: 01_Level, node: Node_GapNear");
		Assert.DoesNotContain("marked: Terminal_Archive", output);
		Assert.DoesNotContain("marked: Terminal_LiftBack", output);
		Assert.DoesNotContain("player: underground", output);
	}

	[Fact]
	public void EachAbilityActsOnThePlayerOrItsTargetAndAFailedUsePlaysItsFailSound()
	{
		string dir = Owning(Type.RUN, Type.WARP, Type.CAMOUFLAGE, Type.GRAPPLINGHOOK, Type.TERMINAL_ACCESS, Type.TRUEINFORMATION);
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Use("TERMINAL_ACCESS", "Terminal_Archive") + Use("TERMINAL_ACCESS", "Terminal_Archive")
			+ Use("CAMOUFLAGE") + "swipe right; wait 0.2; " + Use("RUN") + "wait 2; " + Use("GRAPPLINGHOOK", "GrapplingPoint") + "wait 2; " + Use("WARP") + "wait 5; state", dir);
		StartProgram.InOrder(output, "node: Node_Ability", "marked: Terminal_Archive", "sound: Terminal_Activate", "unmarked: Terminal_Archive",
			"ability selected: ABILITY_TERMINAL_ACCESS", "sound: TERMINAL_ACCESS_Fail",
			"player: camouflaged", "player: no longer camouflaged", "ability selected: ABILITY_RUN", "node: Node_Warp", "player: running", "node: Node_GapNear",
			"marked: GrapplingPoint", "camera: VCam_Grapple", "hook: flying", "hook: gone", "node: Node_GapFar",
			"sound: Warp_Enter", "player: underground", "node: Node_Warp", "sound: Warp_Exit", "player: no longer underground", "state: GAME_SCREEN, scene: 01_Level, node: Node_Warp");
		Assert.DoesNotContain("\nmarked: Terminal_Archive", output.Substring(output.IndexOf("unmarked: Terminal_Archive")));
		Assert.DoesNotContain("ABILITY_TRUEINFORMATION", Saved(dir).Abilities);
	}

	[Fact]
	public void TerminalsDriveThePlatformAndTheBridgeInTheirGroupColourAndTheirNodesLinkWhereTheyStop()
	{
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("right") + Step("right") + Step("right") + Step("right") + "look Platform_Lift; look Terminal_Lift; "
			+ Use("TERMINAL_ACCESS", "Terminal_Lift") + Use("TERMINAL_ACCESS", "Terminal_LiftBack") + "state; " + Use("TERMINAL_ACCESS", "Terminal_Lift") + Step("right")
			+ Step("right") + Use("TERMINAL_ACCESS", "Terminal_Bridge") + Step("up") + "state; look Bridge");
		StartProgram.InOrder(output, "node: Node_Lift", "Platform_Lift at (20.0, 0.0, 8.0), facing 0, glow: LiftEmissive RGBA(1.000, 0.500, 0.000, 1.000)",
			"Terminal_Lift at (18.0, 0.0, 10.5), facing 0, glow: Terminal_LiftGroup RGBA(1.000, 0.500, 0.000, 1.000)",
			"sound: Terminal_Activate", "platform: Platform_Lift at Stop_LiftFar", "sound: Terminal_Activate", "platform: Platform_Lift at Stop_LiftNear",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_Lift, camera: VCam_Game at (20.0, 12.0, 0.0), player: riding Platform_Lift",
			"platform: Platform_Lift at Stop_LiftFar", "node: Node_GapFar", "node: Node_Bridge", "bridge: facing 0", "node: Node_BridgeEnd",
			"state: GAME_SCREEN, scene: 01_Level, node: Node_BridgeEnd", "Bridge at (40.0, 0.0, 8.0), facing 0, glow: BridgeEmissive RGBA(0.000, 0.500, 1.000, 1.000)");
		Assert.True(output.IndexOf("node: Node_GapFar") > output.IndexOf("platform: Platform_Lift at Stop_LiftFar"));
	}

	[Fact]
	public void WalkingAgainstACratePushesItOnWhenTheNextNodeIsFreeElseThePlayerIsSentBack()
	{
		string output = StartProgram.FromMenu(LevelTests.IntoLevel(1) + ToAbility + Step("down") + Step("right") + "state; look Crate_A; " + Step("right") + "wait 1; state; look Crate_A");
		StartProgram.InOrder(output, "node: Node_Yard", "node: Node_CrateA", "crate: Crate_A at Node_Push", "state: GAME_SCREEN, scene: 01_Level, node: Node_CrateA",
			"Crate_A at (16.0, 0.0, 4.0)", "sound: Crate_MoveFail", "node: Node_CrateA", "state: GAME_SCREEN, scene: 01_Level, node: Node_CrateA", "Crate_A at (16.0, 0.0, 4.0)");
		Assert.DoesNotContain("node: Node_Push", output);
	}
}
