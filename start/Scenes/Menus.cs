// The menu screens of "CanvasScene": options (its controls are the UIMethods object's fields), the confirm dialog
// before the main menu (with right- and left-hand layouts), credits and the secrets overview; and the commands
// that set a slider and show the options' values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	static partial void BuildMenuCanvases()
	{
		BuildOptions();
		BuildConfirmMainMenu();
		BuildCredits();

		Transform secrets = Build.Canvas("Canvas_SecretsOverview", State.MAINMENU_SECRETS_OVERVIEW).Panel();
		Build.Text(secrets, "SecretsTitle", "00_SECRETS", true);
		Build.Button(secrets, "BackButton", UI.Back, "00_BACK");
	}

	static void BuildOptions()
	{
		Transform p = Build.Canvas("Canvas_Options", State.OPTIONS_SCREEN).Panel();
		Build.Text(p, "OptionsTitle", "00_OPTIONS", true);
		UI.MusicSlider = OptionSlider(p, "Music", "00_MUSIC", UI.SetMusicVolume, out UI.MusicPercent, "MusicPercent", 1f);
		UI.SFXSlider = OptionSlider(p, "SFX", "00_SFX", UI.SetSFXVolume, out UI.SFXPercent, "SFXPercent", 1f);
		UI.VoiceSlider = OptionSlider(p, "Voice", "00_VOICE", UI.SetVoiceVolume, out UI.VoicePercent, "VoicePercent", 1f);
		UI.BatterySlider = OptionSlider(p, "Battery", "00_BATTERY", UI.SetBatteryMode, out UI.BatteryModeText, "BatteryModeText", 2f);

		Build.Text(p, "InputLabel", "00_INPUT", true);
		UI.DefaultInput = Build.Button(p, "DefaultInputButton", UI.SetDefaultInput, "00_INPUT_DEFAULT");
		UI.RightHandMode = Build.Button(p, "RightHandButton", UI.SetRightHandInput, "00_INPUT_RIGHT");
		UI.LeftHandMode = Build.Button(p, "LeftHandButton", UI.SetLeftHandInput, "00_INPUT_LEFT");

		UI.DevModeToggle = Build.Toggle(p, "DevModeToggle", UI.ToggleDevMode, "00_DEVMODE");
		UI.NodeVizToggle = Build.Toggle(p, "NodeVizToggle", UI.ToggleNodeViz, "00_NODEVIZ");
		UI.MultiMoveToggle = Build.Toggle(p, "MultiMoveToggle", UI.ToggleMultiMove, "00_MULTIMOVE");
		UI.PinchToZoomToggle = Build.Toggle(p, "PinchZoomToggle", UI.TogglePinchZoom, "00_PINCHZOOM");

		Build.Text(p, "LanguageLabel", "00_LANGUAGE", true);
		Build.Button(p, "PreviousLangButton", UI.PreviousLang, "<");
		UI.CurrentLanguage = Build.Text(p, "CurrentLanguage", "");
		Build.Button(p, "NextLangButton", UI.NextLang, ">");

		Build.Button(p, "MainMenuButton", UI.GoToMainMenu, "00_TITLE");
		Build.Button(p, "BackButton", UI.BackToMenu, "00_BACK");
	}

	/// <summary>A labelled slider with the text that shows its value: a volume (max 1) is saved in the scene at full,
	/// the battery mode (0-2, whole numbers) at 0, and the setters fill the text when the saved setting differs.</summary>
	static Slider OptionSlider(Transform p, string name, string labelKey, UnityAction onChange, out Text value, string valueName, float max)
	{
		Build.Text(p, name + "Label", labelKey, true);
		bool volume = max == 1f;
		value = Build.Text(p, valueName, volume ? "100%" : "");
		Slider slider = Build.Slider(p, name + "Slider", onChange, 0f, max, !volume);
		if (volume) slider.SetValueWithoutNotify(1f);
		return slider;
	}

	/// <summary>Yes/no before the main menu; children 1 and 2 are the right- and left-hand layouts of panel 0. All three
	/// are saved inactive: hiding at start turns off only the panel of the saved input mode.</summary>
	static void BuildConfirmMainMenu()
	{
		UICanvas confirm = Build.Canvas("Canvas_ConfirmMainMenu", State.CONFIRM_MAINMENU);
		foreach (string hand in new[] { "", "Right", "Left" })
		{
			Transform p = hand == "" ? confirm.Panel() : Build.Ui("Panel" + hand, confirm.transform);
			Build.Text(p, "ConfirmQuestion" + hand, "00_CONFIRM_MAINMENU", true);
			Build.Button(p, "YesButton", UI.ReallyGoToMainMenu, "00_YES");
			Build.Button(p, "NoButton", UI.Back, "00_NO");
			p.gameObject.SetActive(false);
		}
	}

	/// <summary>The credits pages that CreditsController shows one at a time.</summary>
	static void BuildCredits()
	{
		UICanvas credits = Build.Canvas("Canvas_Credits", State.CREDITS_SCREEN);
		Transform p = credits.Panel();
		Build.Text(p, "CreditsTitle", "00_CREDITS", true);
		Build.Button(p, "BackButton", UI.Back, "00_BACK");
		var pages = new List<GameObject>();
		for (int i = 1; i <= 3; i++)
		{
			RectTransform page = Build.Ui("CreditsPage" + i, p);
			Build.Text(page, "CreditsText" + i, "00_CREDITS_PAGE" + i, true);
			page.gameObject.SetActive(false);
			pages.Add(page.gameObject);
		}
		credits.gameObject.Add<CreditsController>(c => c.Cameras = pages);
	}
}

static partial class Content
{
	static partial void CreateMenus()
	{
		Program.Extra["set"] = cmd =>
		{
			Slider slider = Object.FindObjectsOfType<Slider>().FirstOrDefault(s => s.name == cmd[1] && s.IsActive() && s.IsInteractable());
			if (slider == null) { Console.WriteLine("error: no active, interactable slider named '" + cmd[1] + "'"); return; }
			slider.value = Program.Number(cmd[2]);
			Frames.Step(1);
		};
		Program.Extra["values"] = cmd =>
		{
			foreach (Selectable s in Object.FindObjectsOfType<Selectable>())
			{
				if (s is Slider slider) Console.WriteLine(s.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
				else if (s is Toggle toggle) Console.WriteLine(s.name + ": " + (toggle.isOn ? "on" : "off"));
			}
		};
	}
}
