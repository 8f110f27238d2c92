// The level canvases of "CanvasScene": the loaded screen's continue button, the level start screen (hold to skip the
// intro), the all-discovered screen, the 3D loading logo, and the level select with its detail modal, each of the
// two with its own UIMethods for the fields it fills.
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	static partial void BuildLevelCanvases()
	{
		Transform confirm = Build.Canvas("Canvas_LoadedConfirm", State.LOADED_CONFIRM).Panel();
		Build.Text(confirm, "LoadedText", "LEVEL_LOADED", true);
		Build.Button(confirm, "LoadContinueButton", UI.ContinueAfterLoad, "LEVEL_CONTINUE");

		UICanvas start = Build.Canvas("Canvas_LevelStart", State.LEVELSTART_SCREEN);
		start.IgnoreStates = new List<State> { State.STORY_SCREEN };
		start.gameObject.Add<IntroSkipController>(c =>
		{
			c.Middleline = Build.Image(start.Panel(), "SkipLine");
			c.TapToSkip = Build.Text(start.Panel(), "TapToSkip", "");
			c.MoveOutEasing = Build.Linear();
		});

		Transform all = Build.Canvas("Canvas_AllDiscovered", State.ALLDISCOVERED).Panel();
		Build.Text(all, "AllDiscoveredText", "LEVEL_ALLDISCOVERED", true);
		Build.Button(all, "AllDiscoveredButton", UI.Resume, "LEVEL_CONTINUE");

		GameObject logo = Build.Go("LoadingLogo");
		logo.Add<DontDestroyOnLoad>();
		MeshRenderer mesh = Build.Go("LogoMesh", logo.transform).Add<MeshRenderer>(r => r.material = Build.Mat("Logo"));
		logo.Add<LoadingLogoController>(c => { c.MR = mesh; c.Rotation = Vector3.up; c.RotationSpeed = 2f; c.CamOffset = new Vector3(0f, 0f, 5f); });

		BuildLevelSelect();
	}

	/// <summary>
	/// LEVEL_SELECT_SCREEN: the scroll of level buttons (Level_1..Level_6, in build order, each locked by its
	/// LevelProgressChecker) and the play button with its lock child. A level button centres its level, fills the
	/// detail modal (LEVEL_DETAIL_SCREEN, over the level select) and shows that level's rating.
	/// </summary>
	static void BuildLevelSelect()
	{
		UICanvas selectCanvas = Build.Canvas("Canvas_LevelSelect", State.LEVEL_SELECT_SCREEN, State.LEVEL_DETAIL_SCREEN);
		UICanvas detailCanvas = Build.Canvas("Canvas_LevelDetail", State.LEVEL_DETAIL_SCREEN);
		Transform p = selectCanvas.Panel(), d = detailCanvas.Panel();

		Build.Text(p, "LevelSelectTitle", "00_LEVELSELECT", true);
		ScrollRect scroll = Build.Ui("LevelScroll", p).gameObject.Add<ScrollRect>();
		scroll.content = Build.Ui("Levels", scroll.transform);
		scroll.horizontalScrollbar = Build.Ui("LevelScrollbar", p).gameObject.Add<Scrollbar>();
		Button play = LockedButton(p, "LevelPlayButton", "LEVEL_PLAY");
		play.interactable = false;
		UIMethods select = selectCanvas.gameObject.Add<UIMethods>(m =>
		{
			m.ScrollView = scroll;
			m.LeftArrow = Build.Image(p, "LeftArrow");
			m.RightArrow = Build.Image(p, "RightArrow");
			m.LevelSelected = Color.white;
			m.LevelUnSelected = Color.gray;
			m.LevelMoveEasing = Build.Linear();
			m.PlayButton = play;
			m.Lock = play.transform.GetChild(1).gameObject;
		});
		scroll.horizontalScrollbar.onValueChanged.AddPersistentListener(select.onLevelSelectSliderChange);
		play.onClick.AddPersistentListener(select.LoadCurrentLevel);
		Build.Button(p, "LevelSelectBackButton", select.BackToMenu, "LEVEL_BACK");

		RectTransform nameContainer = Build.Ui("LevelNameContainer", d);
		Build.Ui("LevelNameBar", nameContainer);
		Build.Text(nameContainer, "DetailLevelName", "").gameObject.Add<UITypeWriter>(t => t.AutoStart = false);
		Button detailPlay = LockedButton(d, "DetailPlayButton", "LEVEL_PLAY");
		UIMethods detail = detailCanvas.gameObject.Add<UIMethods>(m =>
		{
			m.LevelImage = Build.Image(d, "DetailLevelImage");
			m.SingleLevelNameContainer = nameContainer.gameObject;
			m.LevelTime = Build.Text(d, "DetailTime", "");
			m.PercentageProgress = Build.Text(d, "DetailPercentage", "");
			m.BarPercentageProgress = Build.Image(d, "DetailPercentageBar");
			m.FoundSecrets = Build.Text(d, "DetailSecrets", "");
			m.BarFoundSecrets = Build.Image(d, "DetailSecretsBar");
			m.BarFillEasing = Build.Linear();
			m.AbilityRect = Build.Ui("DetailAbilities", d);
			m.IconPrefab = IconPrefab();
			m.PlayButton = detailPlay;
		});
		detailPlay.onClick.AddPersistentListener(detail.LoadSelectedLevelImmediately);
		Build.Button(d, "DetailBackButton", detail.GoToLevelSelection, "LEVEL_BACK");

		var ratings = new List<GameObject>();
		for (int i = 0; i < Content.Levels.Count; i++)
		{
			LevelModel level = Content.Levels[i];
			int index = i + 1;
			Button button = LockedButton(scroll.content, "Level_" + index, level.LevelName);
			button.gameObject.Add<LevelProgressChecker>(c => { c.LevelIndex = index; c.MyButton = button; c.handleLockIcon = true; });
			GameObject rating = Rating(d, level, index);
			ratings.Add(rating);
			button.onClick.AddPersistentListener(() => select.CenterLevel(level));
			button.onClick.AddPersistentListener(() => detail.SetLevelByModal(level));
			button.onClick.AddPersistentListener(() => ratings.ForEach(r => r.SetActive(r == rating)));
			button.onClick.AddPersistentListener(select.GoToLevelDetail);
		}
	}

	/// <summary>A button with its label as child 0 and its lock icon (with a "Locked" text) as child 1.</summary>
	static Button LockedButton(Transform parent, string name, string labelKey)
	{
		Button button = Build.Button(parent, name, null, labelKey);
		Build.Text(Build.Image(button.transform, name + "Lock").transform, name + "Locked", "LEVEL_LOCKED", true);
		return button;
	}

	/// <summary>A level's stars (outline and fill of each) and its progress text, shown while it is selected.</summary>
	static GameObject Rating(Transform parent, LevelModel level, int index)
	{
		GameObject group = Build.Ui("Rating_" + index, parent).gameObject;
		var stars = new LevelRatingController.Star[3];
		for (int s = 0; s < 3; s++)
			stars[s] = new LevelRatingController.Star { Locked = Build.Text(group.transform, "Star" + (s + 1) + "Outline", "-").gameObject, Unlocked = Build.Text(group.transform, "Star" + (s + 1), "*").gameObject };
		group.Add<LevelRatingController>(c => { c.Level = level; c.Star1 = stars[0]; c.Star2 = stars[1]; c.Star3 = stars[2]; });
		Build.Text(group.transform, "Rating_" + index + "Progress", "").gameObject.Add<DisplayLevelProgress>(c => c.LevelIndex = index);
		group.SetActive(false);
		return group;
	}

	/// <summary>The ability icon the detail modal instantiates: its image is child 0.</summary>
	static GameObject IconPrefab()
	{
		return Build.Prefab("AbilityIcon", icon => Build.Image(icon, "AbilityIconImage"), ui: true);
	}
}
