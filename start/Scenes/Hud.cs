// The canvases of play in "CanvasScene": the HUD of GAME_SCREEN (path progress, save indicator, pause and ability
// wheel buttons) and the pause screen.
using UnityEngine;
using UnityEngine.UI;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	static partial void BuildGameCanvases()
	{
		UICanvas hud = Build.Canvas("Canvas_HUD", State.GAME_SCREEN, State.SNEAKPEEK_STATE);
		Transform p = hud.Panel();
		hud.gameObject.Add<PathProgress>(c => { c.Slide = Build.Slider(p, "PathSlider", null); c.PathPercent = Build.Text(p, "PathPercent", "0%"); });
		Build.Button(p, "PauseButton", UI.Pause, "LEVEL_PAUSE");
		Button ability = Build.Button(p, "AbilityButton", UI.ShowAbilities);
		UI.AbilityIcon = Build.Image(ability.transform, "AbilityWheelIcon").gameObject;
		UI.FeedbackDuration = 0.3f;
		Image saving = Build.Image(p, "SavingImage");
		Text savingText = Build.Text(saving.transform, "SavingText", "LEVEL_SAVING", true);
		saving.gameObject.SetActive(false);
		hud.gameObject.Add<SaveIndicator>(s => { s.SavingImage = saving; s.SavingText = savingText; });

		Transform pause = Build.Canvas("Canvas_Pause", State.PAUSE_SCREEN).Panel();
		Build.Text(pause, "PauseTitle", "LEVEL_PAUSED", true);
		Build.Button(pause, "ResumeButton", UI.Resume, "LEVEL_RESUME");
		Build.Button(pause, "PauseOptionsButton", UI.GoToOptions, "00_OPTIONS");
		// Leaving the level by the main menu button first saves its stats (found secrets, checkpoints, hints).
		Button mainMenu = Build.Button(pause, "PauseMainMenuButton", UI.SaveLevelStats, "00_TITLE");
		mainMenu.onClick.AddPersistentListener(UI.GoToMainMenu);
		mainMenu.gameObject.Add<ButtonInteractableController>(b => b.AllowInIntro = true);
	}
}
