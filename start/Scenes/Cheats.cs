// The developer tools. Under the Singletons of "00_START": the cheat codes tapped on the screen's 3x3 grid
// (CheatSequence, beside the GameView and DebugManager that its codes call) and the pinch zoom indication that
// CameraManager finds in its Start, before "CanvasScene" is loaded. In "CanvasScene": the pad that blinks an
// entered code, the cheat menu with the unlock handlers, and the free camera's two sticks.
using System.Collections.Generic;
using Evdarel.Interfaces;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Action = Evdarel.Interfaces.SequenceCheat.ControllerActions;

static partial class Scenes
{
	/// <summary>Called by BuildStart after the Singletons' managers.</summary>
	static void BuildStartCheats(Transform singletons)
	{
		DebugManager debug = singletons.Find("DebugManager").GetComponent<DebugManager>();
		Build.Go("CheatSequence", singletons).Add<CheatSequence>(c => c.Cheats = new List<SequenceCheat>
		{
			Cheat("CHEAT MENU", GameView.ToggleCheatMenu, Action.TOP_LEFT, Action.TOP_RIGHT, Action.BOTTOM_RIGHT, Action.BOTTOM_LEFT),
			Cheat("FREE FLY", () => debug.CheatActivated = true, Action.BOTTOM_LEFT, Action.BOTTOM_RIGHT, Action.TOP_RIGHT, Action.TOP_LEFT),
		});

		RectTransform zoom = Build.Ui("Canvas_ZoomIndication", singletons);
		zoom.gameObject.Add<Canvas>();
		RectTransform indicator = Build.Ui("ZoomIndicator", zoom);
		Build.Slider(indicator, "ZoomSlider", null);
		indicator.gameObject.SetActive(false);
	}

	static SequenceCheat Cheat(string label, UnityAction action, params Action[] sequence)
	{
		var cheat = new SequenceCheat { Lable = label, ActionSequence = new List<Action>(sequence), Clip = Build.Silent("Cheat", 0.5f), OnCheatEntered = new UnityEvent() };
		cheat.OnCheatEntered.AddPersistentListener(action);
		return cheat;
	}

	static partial void BuildCheatCanvases()
	{
		GameObject pad = Build.Ui("Canvas_CheatPad", null).gameObject;
		pad.Add<Canvas>();
		pad.Add<DontDestroyOnLoad>();
		pad.Add<AudioSource>(a => a.playOnAwake = false);
		var cells = new List<DisplayMapping>();
		foreach (Action action in System.Enum.GetValues(typeof(Action)))
			cells.Add(new DisplayMapping { mapping = action, Visual = Build.Image(pad.transform, "Pad_" + action, Color.clear), Pitch = 0.8f + 0.1f * (int)action });
		Text label = Build.Text(pad.transform, "CheatPadText", "");
		label.enabled = false;
		pad.Add<BlinkController>(b =>
		{
			b.mapping = cells;
			b.BlinkDuration = 0.2f;
			b.WaitTime = 0.1f;
			b.BlinkEasing = Build.Linear();
			b.BlinkColor = Color.white;
			b.TextDisplay = label;
			b.beepSound = Build.Silent("Beep", 0.1f);
		});

		UICanvas menu = HiddenCanvas("Canvas_CheatMenu");
		menu.gameObject.Add<CheatMenuController>();
		Transform p = menu.Panel();
		Build.Text(p, "CheatMenuTitle", "CHEAT_TITLE", true);
		Build.Button(p, "UnlockAllLevelsButton", UI.UnlockAllLevels, "CHEAT_UNLOCK_LEVELS");
		Build.Button(p, "UnlockUntilHereButton", UI.UnlockUntilHere, "CHEAT_UNLOCK_HERE");
		Build.Button(p, "UnlockAllLevelsAndAbilitiesButton", UI.UnlockAllLevelsAndAbilities, "CHEAT_UNLOCK_LEVELS_ABILITIES");
		Build.Button(p, "UnlockAllAbilitiesButton", UI.UnlockAllAbilities, "CHEAT_UNLOCK_ABILITIES");
		Build.Button(p, "UnlockAllEverythingButton", UI.UnlockAllEverything, "CHEAT_UNLOCK_EVERYTHING");
		Build.Button(p, "ClearPrefsButton", UI.ClearAllPlayerPrefs, "CHEAT_CLEAR_PREFS");
		Build.Button(p, "FreeFlyButton", UI.ToggleFreeFlyMode, "CHEAT_FREEFLY");

		Transform sticks = HiddenCanvas("Canvas_DebugFreeCamControls").Panel();
		foreach (bool left in new[] { true, false })
		{
			RectTransform stick = Build.Image(sticks, left ? "LeftStick" : "RightStick").rectTransform;
			stick.anchoredPosition = new Vector2(left ? -760f : 760f, -340f);
			stick.gameObject.Add<VirtualMiniStick>(s => { s.IsLeftStick = left; s.Radius = 50f; s.Knob = Build.Image(stick, "Knob").rectTransform; });
		}
	}

	/// <summary>A canvas that no game state shows or hides: its owner (CheatMenuController, DebugManager) does.</summary>
	static UICanvas HiddenCanvas(string name)
	{
		UICanvas canvas = Build.Canvas(name);
		canvas.IgnoreAllStates = true;
		canvas.Panel().gameObject.SetActive(false);
		return canvas;
	}
}
