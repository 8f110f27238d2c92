// "CanvasScene", loaded additively once by GameView: every UI canvas of the game, each a root object that keeps
// itself across scene loads, and the UIMethods object that the buttons call.
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	public static UIMethods UI;

	static void BuildCanvas()
	{
		// The object holding UIMethods is kept across scene loads with DontDestroyOnLoad, as the
		// canvases are, so button listeners bound to UI keep a live target.
		GameObject ui = Build.Go("UIMethods");
		Object.DontDestroyOnLoad(ui);
		// UI must be assigned before the Build calls below, because listeners passed as method
		// groups such as UI.ContinueGame bind to the instance at build time.
		UI = ui.Add<UIMethods>(m => { m.RotationEasing = Build.Linear(); m.LevelMoveEasing = Build.Linear(); m.BarFillEasing = Build.Linear(); });

		// The main menu and loading canvases come first and effects last, because
		// BuildEffectCanvases looks up Canvas_MainMenu, Canvas_Loading, Canvas_Credits,
		// Canvas_LevelStart and Canvas_HUD by name with GameObject.Find.
		BuildMainMenu();
		BuildLoading();
		BuildMenuCanvases();
		BuildSaveCanvases();
		BuildLevelCanvases();
		BuildGameCanvases();
		BuildEnemyCanvases();
		BuildAbilityCanvases();
		BuildStoryCanvases();
		BuildOutroCanvases();
		BuildCheatCanvases();
		BuildEffectCanvases();
	}

	// Each area of the game adds its own canvases.
	static partial void BuildMenuCanvases();
	/// <summary>
	/// Under C# rules, if an area gives no body for one of these partial methods, its call in
	/// BuildCanvas does nothing.
	/// </summary>
	static partial void BuildSaveCanvases();
	static partial void BuildLevelCanvases();
	static partial void BuildGameCanvases();
	static partial void BuildEnemyCanvases();
	static partial void BuildAbilityCanvases();
	static partial void BuildStoryCanvases();
	static partial void BuildOutroCanvases();
	static partial void BuildCheatCanvases();
	static partial void BuildEffectCanvases();

	static void BuildMainMenu()
	{
		UICanvas menu = Build.Canvas("Canvas_MainMenu", State.MAINMENU_SCREEN);
		Transform p = menu.Panel();
		Build.Text(p, "Title", "00_TITLE", true);
		// This lambda reads UI only when the button is clicked, unlike the method-group listeners
		// beside it.
		Button newGame = Build.Button(p, "NewGameButton", () => UI.StartNewGame(1), "00_NEWGAME");
		Button cont = Build.Button(p, "ContinueButton", UI.ContinueGame, "00_CONTINUE");
		cont.gameObject.Add<PulsateWhenInteractable>(x => { x.Speed = 4f; x.MinAmplitude = Vector3.one * 0.95f; x.MaxAmplitude = Vector3.one * 1.05f; });
		Button secrets = Build.Button(p, "SecretsButton", UI.GoToSecretTexts, "00_SECRETS");
		Build.Button(p, "LevelSelectButton", UI.GoToLevelSelection, "00_LEVELSELECT");
		Build.Button(p, "OptionsButton", UI.GoToOptions, "00_OPTIONS");
		Build.Button(p, "CreditsButton", UI.GoToCredits, "00_CREDITS");
		// The State is cast to int because SetGameState takes an int.
		Build.Button(p, "SaveSlotsButton", () => UI.SetGameState((int)State.SAVESLOTS), "00_SAVESLOTS");
		Build.Button(p, "DeleteSaveButton", UI.DeleteSaveGame, "00_DELETESAVE");
		Build.Text(p, "VersionText", "").gameObject.Add<DisplayVersion>(d => d.versionText = d.GetComponent<Text>());
		// NewGameLoadChecker receives the three buttons created above.
		p.gameObject.Add<NewGameLoadChecker>(c => { c.NewGameMyButton = newGame; c.ContinueButton = cont; c.SecretsButton = secrets; });
	}

	static void BuildLoading()
	{
		// This single canvas is tied to two states, LOADING and LOADED_CONFIRM.
		UICanvas loading = Build.Canvas("Canvas_Loading", State.LOADING, State.LOADED_CONFIRM);
		Transform p = loading.Panel();
		// The controller's texts, container, logo and slider are created inside its configure
		// callback, each as a child of the panel p.
		Loading = loading.gameObject.Add<LoadingScreenController>(c =>
		{
			c.MainTitle = Build.Text(p, "LoadingTitle", "");
			c.MainText = Build.Text(p, "LoadingText", "");
			c.IntelText = Build.Text(p, "IntelText", "");
			c.DiscoveredText = Build.Text(p, "DiscoveredText", "");
			c.AbilityContainer = Build.Ui("AbilityContainer", p);
			c.Logo = Build.Image(p, "LoadingLogo");
			c.loadingSlider = Build.Slider(p, "LoadingSlider", null);
		});
	}
}
