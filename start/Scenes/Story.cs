// Level 1's story branch north of Node_StoryGate (with two secret pickups), and the story canvases of "CanvasScene": the story screen and its
// controls, the dialogue screen, the journal (on the pause screen: LogController's tabs and the InGameLog), the hint
// and swipe tutorials, the secret-text puzzle, the announcer and the hint marker canvas.
using System.Collections.Generic;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;
using State = Evdarel.GameController.State;

static partial class Scenes
{
	public static StoryController Story;
	public static DialogueController Dialogue;

	/// <summary>
	/// North of the gate, in this order: Node_Swipe (the swipe tutorial's hand shows the swipe up, and an
	/// announcement), Node_Story (the story chain, its alternate once HACK is owned), Node_Dialogue (the radio
	/// dialogue), Node_Hint (two hints; its story is kept while they show), Node_HackHint (a hint for HACK owners), and
	/// Node_Note1 and Node_Note2 with the secret pickups of the second and third words.
	/// </summary>
	static partial void BuildLevelStory(Level l)
	{
		NodeView swipe = l.Add("Node_Swipe", l.StoryGate, Level.North);
		NodeView story = l.Add("Node_Story", swipe, Level.North);
		NodeView dialogue = l.Add("Node_Dialogue", story, Level.North);
		NodeView hint = l.Add("Node_Hint", dialogue, Level.North);
		NodeView hackHint = l.Add("Node_HackHint", hint, Level.North);
		NodeView note = l.Add("Node_Note1", hackHint, Level.North);
		Pickup(l, "Pickup_Secret_Word1", note, Content.SecretPickups[1]);
		Pickup(l, "Pickup_Secret_Word2", l.Add("Node_Note2", note, Level.North), Content.SecretPickups[2]);
		AbilityModel hack = Content.Abilities[AbilityModel.AbilityTypeEnum.HACK];

		swipe.gameObject.Add<TouchSwipeTutorialNodeEffect>(e => { e.TutorialCanvasLabel = "Swipe"; e.FromNode = swipe; e.ToNode = story; e.Easing = Build.Linear(); e.OnlyTriggerOnce = true; });
		swipe.gameObject.Add<AnnouncerNodeEffect>(e => e.AnnouncementText = "Someone is listening.");
		story.gameObject.Add<StoryNodeEffect>(e => { e.MyStory = Content.GateStory; e.StorySwitches = new List<AbilityStorySwitch> { new AbilityStorySwitch { Ability = hack, Story = Content.AltStory } }; });
		dialogue.gameObject.Add<DialogueNodeEffect>(e => e.Dialogue = Content.RadioDialogue);
		hint.gameObject.Add<TutorialHintNodeEffect>(e => e.Hints = Hints("HINT_SWIPE", "HINT_JOURNAL"));
		hint.gameObject.Add<StoryNodeEffect>(e => e.MyStory = Content.StashStory);
		hackHint.gameObject.Add<TutorialHintNodeEffect>(e => { e.Hints = Hints("HINT_HACK"); e.RequiredAbilities = new List<AbilityModel> { hack }; });
	}

	static List<TutorialSet> Hints(params string[] keys)
	{
		var hints = new List<TutorialSet>();
		foreach (string key in keys) hints.Add(new TutorialSet { HintText = key, GameObjectName = "" });
		return hints;
	}

	static partial void BuildStoryCanvases()
	{
		BuildStoryScreen();
		BuildJournal();

		UICanvas dialogue = FadeCanvas("Canvas_Dialogue", State.DIALOGUE_SCREEN);
		Transform d = dialogue.Panel();
		Dialogue = dialogue.gameObject.Add<DialogueController>(c => { c.MainImage = Build.Image(d, "DialogueImage"); c.TheText = Build.Text(d, "DialogueText", ""); });
		Dialogue.TheButton = Build.Button(d, "DialogueNextButton", Dialogue.Next);
		Build.Text(Dialogue.TheButton.transform, "DialogueNextLabel", "");

		UICanvas tutorial = FadeCanvas("Canvas_Tutorial", State.TUTORIAL_SCREEN);
		TutorialHintController hints = tutorial.gameObject.Add<TutorialHintController>(c => c.HintText = Build.Text(tutorial.Panel(), "HintText", ""));
		Build.Button(tutorial.Panel(), "NextHintButton", hints.NextHint, "STORY_NEXT");

		// The swipe tutorial: its hand (child 0, hidden until shown) and the point off screen it comes from (child 1).
		RectTransform swipe = Build.Ui("SwipeTutorial", FadeCanvas("Canvas_SwipeTutorial", State.GAME_SCREEN).Panel());
		Image hand = Build.Image(swipe, "SwipeHand");
		Build.Ui("OutOfScreen", swipe).localPosition = new Vector3(960f, -200f, 0f);
		swipe.gameObject.Add<TouchSwipeTutorial>(t => { t.Label = "Swipe"; t.Hand = hand.rectTransform; t.Touch = Build.Image(hand.transform, "SwipeTouch"); t.MoveEasing = Build.Linear(); });
		hand.gameObject.SetActive(false);

		BuildSecretScreen();

		RectTransform announcer = Build.Ui("Announcements", FadeCanvas("Canvas_Announcer", State.GAME_SCREEN).Panel());
		announcer.gameObject.Add<GridLayoutGroup>(g => g.cellSize = new Vector2(800f, 80f));
		// An announcement: its background and text; it goes under the announcer, whose grid gives its size.
		announcer.gameObject.Add<InGameAnnouncer>(a => { a.Container = announcer; a.AnnouncementPrefab = Build.Prefab("Announcement", e => { e.gameObject.Add<Image>(i => i.sprite = Build.BlankSprite); Build.Text(e, "AnnouncementText", ""); }, ui: true); });

		UICanvas markers = FadeCanvas("Canvas_HintMarker", State.GAME_SCREEN, State.ABILITY_SCREEN);
		markers.gameObject.Add<HintMarkerCanvas>(h => h.Container = (RectTransform)markers.Panel());
	}

	/// <summary>A canvas that fades in and out: UICanvas.OnTransitionOver then comes after the state has changed, which is
	/// when StoryController shows a story kept from outside GAME_SCREEN.</summary>
	static UICanvas FadeCanvas(string name, params State[] states)
	{
		UICanvas canvas = Build.Canvas(name, states);
		canvas.ShowTransition = Build.Fade();
		canvas.HideTransition = Build.Fade();
		return canvas;
	}

	/// <summary>The story screen (text typed out, portraits), its option buttons and its controls: Next goes on in the
	/// chain, Close resumes the game (UIMethods.ResumeFromStory on the controls' canvas, which it hides).</summary>
	static void BuildStoryScreen()
	{
		UICanvas controls = FadeCanvas("Canvas_StoryControls", State.STORY_SCREEN, State.STORY_SCREEN_CHOICE);
		UIMethods resume = controls.gameObject.Add<UIMethods>(m => { m.RotationEasing = Build.Linear(); m.LevelMoveEasing = Build.Linear(); m.BarFillEasing = Build.Linear(); });
		UICanvas canvas = FadeCanvas("Canvas_Story", State.STORY_SCREEN, State.STORY_SCREEN_CHOICE);
		// The game-over story is shown on the death screens (UIMethodsGameOver), which leave the canvas as it is.
		canvas.IgnoreStates = new List<State> { State.DIE_SCREEN, State.GAMEOVER_SCREEN };
		Transform p = canvas.Panel();
		// The options show only while the story waits for a choice.
		Transform options = FadeCanvas("Canvas_StoryOptions", State.STORY_SCREEN_CHOICE).Panel();
		Story = canvas.gameObject.Add<StoryController>(s =>
		{
			s.TextEl = Build.Text(p, "StoryText", "");
			s.AvatarA = Build.Image(p, "StoryPortrait");
			s.AvatarB = Build.Image(p, "StoryPlayerPortrait");
			s.ButtonHolder = Build.Ui("StoryOptions", options);
			s.OptionPrefab = Build.Prefab("StoryOption", o =>
			{
				o.gameObject.Add<Image>(i => i.sprite = Build.BlankSprite);
				o.gameObject.Add<Button>();
				Build.Text(o, "StoryOptionLabel", "");
			}, ui: true);
			s.Characters = Content.Portraits;
			s.StoryGUIControls = controls;
		});
		Story.TextEl.gameObject.Add<UITypeWriter>(t => t.AutoStart = false);
		Story.NextButton = Build.Button(controls.Panel(), "StoryNextButton", Story.NextStory, "STORY_NEXT").gameObject;
		Story.CloseButton = Build.Button(controls.Panel(), "StoryCloseButton", resume.ResumeFromStory, "STORY_CLOSE").gameObject;
	}

	/// <summary>The journal, shown with the pause screen: a tab each (UIMethods.ShowTab) for the abilities, stories,
	/// secrets and hints that LogController lists, and for the InGameLog's entries, which fold open when tapped.</summary>
	static void BuildJournal()
	{
		UICanvas journal = Build.Canvas("Canvas_Journal", State.PAUSE_SCREEN);
		Transform p = journal.Panel();
		string[] names = { "Abilities", "Stories", "Secrets", "Hints", "Log" };
		UIMethods tabs = journal.gameObject.Add<UIMethods>(m =>
		{
			m.RotationEasing = Build.Linear(); m.LevelMoveEasing = Build.Linear(); m.BarFillEasing = Build.Linear();
			m.SelectFirstTab = true;
			m.ActiveTab = Color.white;
			m.InactiveTab = Color.gray;
			m.Tabs = new Image[names.Length];
			m.TabContents = new GameObject[names.Length];
		});
		for (int i = 0; i < names.Length; i++)
		{
			int tab = i;
			tabs.Tabs[i] = Build.Button(p, "JournalTab_" + names[i], () => tabs.ShowTab(tab), "JOURNAL_" + names[i].ToUpperInvariant()).image;
			tabs.TabContents[i] = Build.Ui("Journal" + names[i], p).gameObject;
		}
		Transform[] content = System.Array.ConvertAll(tabs.TabContents, g => g.transform);

		journal.gameObject.Add<LogController>(c =>
		{
			c.ItemsHolder = Build.Ui("JournalItemList", content[0]);
			c.ItemInfoPanel = Build.Text(content[0], "JournalItemInfo", "").rectTransform;
			c.ConversationHolder = Build.Ui("JournalStoryList", content[1]);
			c.SecretsHolder = Build.Ui("JournalSecretList", content[2]);
			c.HintsInfoPanel = Build.Ui("JournalHintList", content[3]);
			c.StoryController = Story;
			// A story or hint: its text, the portrait at child 0/0/0.
			c.ConversationPrefab = Build.Prefab("JournalEntry", e =>
			{
				e.gameObject.Add<Text>(t => t.fontSize = 32);
				Build.Image(Build.Ui("Mask", Build.Ui("Frame", e)), "JournalPortrait");
			}, ui: true);
			// An ability: its icon and name, tapped for its description.
			c.ItemPrefab = Build.Prefab("JournalItem", e =>
			{
				e.gameObject.Add<Button>();
				Build.Image(e, "JournalItemIcon");
				Build.Text(e, "JournalItemName", "");
			}, ui: true);
			// A secret: its text with blanks and its title, tapped for the secret screen.
			c.SecretTextPrefab = Build.Prefab("JournalSecret", e =>
			{
				e.gameObject.Add<Text>(t => t.fontSize = 32);
				e.gameObject.Add<Button>();
				Build.Text(e, "JournalSecretTitle", "");
			}, ui: true);
		});

		content[4].gameObject.Add<InGameLog>(g =>
		{
			g.Container = Build.Ui("JournalLogList", content[4]);
			g.LogColors = new List<InGameLog.LogColor> { new InGameLog.LogColor { logtype = Log.LogEnum.OTHER, logcolor = Color.white } };
			// Icon, title and content at children 0-2; tapping the entry folds it open (LogEntity.Toggle).
			g.LogPrefab = Build.Prefab("LogEntry", e =>
			{
				Button b = e.gameObject.Add<Button>();
				e.gameObject.Add<LayoutElement>();
				Image icon = Build.Image(e, "LogIcon");
				Build.Text(e, "LogTitle", "");
				LogEntity entity = e.gameObject.Add<LogEntity>(x => { x.ClosedSize = new Vector2(600f, 60f); x.ToggleEasing = Build.Linear(); x.Arrow = icon; });
				entity.Content = Build.Text(e, "LogContent", "").rectTransform;
				b.onClick.AddPersistentListener(entity.Toggle);
			}, ui: true);
		});
	}

	/// <summary>The secret-text puzzle: the text with its blanks (drop zones) and the found words to drag onto them. A word
	/// dragged climbs six levels above its holder (to the canvas), so the holder sits that deep.</summary>
	static void BuildSecretScreen()
	{
		UICanvas canvas = Build.Canvas("Canvas_Secret", State.SECRET_SCREEN);
		Transform p = canvas.Panel();
		Transform holder = p;
		foreach (string n in new[] { "SecretWordArea", "SecretWordScroll", "SecretWordViewport", "SecretWordContent", "SecretWordHolder" }) holder = Build.Ui(n, holder);
		canvas.gameObject.Add<SecretTextController>(s =>
		{
			s.SecretText = Build.Text(p, "SecretText", "");
			s.SecretText.rectTransform.sizeDelta = new Vector2(1600f, 400f);
			s.ButtonHolder = holder;
			s.EmptyTxt = Build.Text(p, "SecretEmptyText", "SECRET_EMPTY", true).gameObject;
			s.EmptyTxt.SetActive(false);
			s.ShowFlashBack = true;
			s.WordPrefab = Build.Prefab("SecretWord", w =>
			{
				w.gameObject.Add<Image>(i => i.sprite = Build.BlankSprite);
				w.gameObject.Add<SecretDragable>();
				Build.Text(w, "SecretWordLabel", "");
			}, ui: true);
			// The blank: its zone at child 0, the word it shows once solved at the zone's child 0.
			s.DropZone = Build.Prefab("SecretBlank", b =>
			{
				Image zone = Build.Image(b, "SecretBlankZone");
				zone.gameObject.Add<SecretDropZone>(z => { z.DefaultSprite = Build.BlankSprite; z.HoverSprite = Build.BlankSprite; });
				Build.Text(zone.transform, "SecretBlankWord", "").gameObject.SetActive(false);
			}, ui: true);
		});
		Build.Button(p, "SecretCloseButton", UI.Resume, "STORY_CLOSE");
	}
}
