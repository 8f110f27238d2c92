// The story assets: level 1's StoryViews and DialogueViews (a story's text key is its name upper-cased, a dialogue's
// its name) with silent voice clips, the portraits, a SecretTextModel for each level; the commands that choose a
// story option and drag a secret word onto a blank; and the host's prints of voices, portraits, the swipe
// tutorial's hand and the journal entries that fold open.
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Face = Evdarel.StoryView.CharacterImageEnum;

static partial class Content
{
	/// <summary>Level 1's story node's chain (with its alternate once HACK is owned), the story kept at the hint node, the radio dialogue.</summary>
	public static StoryView GateStory, AltStory, StashStory;
	public static DialogueView RadioDialogue;
	public static readonly List<StoryCharacter> Portraits = new List<StoryCharacter>();

	static partial void CreateStories()
	{
		foreach (Face c in new[] { Face.PLAYER, Face.MENTOR, Face.COMPANY })
			Portraits.Add(new StoryCharacter { CharacterType = c, CharacterImage = new Sprite { name = "Portrait_" + c } });

		DialogueView guard = Dialogue("DIALOGUE_GUARD_1", Dialogue("DIALOGUE_GUARD_2", null));
		RadioDialogue = Dialogue("DIALOGUE_RADIO", null);
		StoryView choice = Story("Story_Gate_2", Face.COMPANY, 2f, null,
			Option("STORY_OPTION_LISTEN", Story("Story_Gate_Answer", Face.MENTOR, 3f)), Option("STORY_OPTION_ASK", guard), Option("STORY_OPTION_LEAVE", null));
		GateStory = Story("Story_Gate_1", Face.MENTOR, 6f, choice);
		AltStory = Story("Story_Gate_Alt", Face.MENTOR, 3f);
		StashStory = Story("Story_Stash", Face.PLAYER, 3f);

		// Every level has its secret text (the code takes each level's first): level 1's is the secret pickup's (three
		// words, texts in Story.csv), the others get one of a word.
		for (int i = 1; i <= Levels.Count; i++)
		{
			string key = "SECRET_" + i;
			if (Levels[i - 1].Secrets.Count == 0)
				Levels[i - 1].Secrets.Add(Host.Asset<SecretTextModel>("Secret_Level_" + i, s => { s.SecretTitle = key + "_TITLE"; s.SecretText = key + "_TEXT"; s.SecretWords = new[] { key + "_WORD_0" }; }));
		}

		Frames.OnFrame += WatchStory;
		Program.Extra["choose"] = cmd => ChooseOption(int.Parse(cmd[1]));
		Program.Extra["dragto"] = cmd => DragWord(cmd[1], int.Parse(cmd[2]));
	}

	static StoryView Story(string name, Face image, float voice, StoryView next = null, params StoryOption[] options)
	{
		return Host.Asset<StoryView>(name, s =>
		{
			s.StoryImageType = image;
			s.VoiceOver = Build.Silent("Voice_" + name, voice);
			s.NextStory = next;
			s.StoryOptions = options.ToList();
		});
	}

	/// <summary>A GOTO option to the target, or CLOSE without one.</summary>
	static StoryOption Option(string textKey, MessageView target)
	{
		var action = new StoryOptionAction { StoryActionType = target == null ? StoryOptionAction.StoryActionEnum.CLOSE : StoryOptionAction.StoryActionEnum.GOTO, TargetView = target };
		return new StoryOption { StoryOptionText = textKey, StoryAction = action };
	}

	/// <summary>A dialogue with its image and voice, going on to the next one through its first option.</summary>
	static DialogueView Dialogue(string name, DialogueView next)
	{
		return Host.Asset<DialogueView>(name, d =>
		{
			d.DialogueImage = new Sprite { name = "Image_" + name };
			d.Voice = Build.Silent("Voice_" + name, 2f);
			if (next != null) d.DialogueOptions.Add(new DialogueOption { DialogueOptionText = "STORY_NEXT", DialogueAction = new DialogueOptionAction { TargetView = next, DialogueActionType = DialogueOptionAction.DialogueActionEnum.GOTO } });
		});
	}

	/// <summary>Taps the story's option button of that number (1 = the first shown).</summary>
	static void ChooseOption(int n)
	{
		Transform options = Scenes.Story.ButtonHolder;
		if (n < 1 || n > options.childCount || !options.gameObject.activeInHierarchy)
		{
			Console.WriteLine("error: no story option " + n);
			return;
		}
		((IPointerClickHandler)options.GetChild(n - 1).GetComponent<Button>()).OnPointerClick(new PointerEventData { position = Program.Center });
		Frames.Step(1);
	}

	/// <summary>
	/// Drags the word button showing the word onto the blank of that index, as the EventSystem and the EventTriggers
	/// wired in the editor would: pointer down starts the drag (SecretDragable.IsDraging), the finger moves over the
	/// blank (PointerOver), pointer up ends the drag, then the drop lands on the blank (CheckDrop) and the pointer leaves it.
	/// </summary>
	static void DragWord(string word, int blank)
	{
		SecretDragable drag = UnityEngine.Object.FindObjectsOfType<SecretDragable>().FirstOrDefault(d => d.GetComponentInChildren<Text>().text == word);
		SecretDropZone zone = UnityEngine.Object.FindObjectsOfType<SecretDropZone>().FirstOrDefault(z => z.MyIndex == blank);
		if (drag == null || zone == null)
		{
			Console.WriteLine("error: no word '" + word + "' or no blank " + blank + " on the secret screen");
			return;
		}
		Vector2 from = Program.OnScreen(drag.transform.position), to = Program.OnScreen(zone.transform.position);
		Host.SetTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began, tapCount = 1 });
		drag.IsDraging = true;
		Frames.Step(1);
		Host.SetTouches(new Touch { fingerId = 0, position = to, deltaPosition = to - from, phase = TouchPhase.Moved, tapCount = 1 });
		zone.PointerOver();
		Frames.Step(1);
		Host.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended, tapCount = 1 });
		drag.IsDraging = false;
		zone.CheckDrop();
		zone.PointerOut();
		Frames.Step(1);
		Host.SetTouches();
		Frames.Step(1);
	}

	static void WatchStory()
	{
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
			Frames.Watch(a, a.isPlaying && a.clip != null && a.clip.name.StartsWith("Voice_") ? a.clip.name : null, () => "voice: " + a.clip.name + " (" + a.clip.length + " s)");
		StoryController story = Scenes.Story;
		if (story == null) return;
		Frames.Watch(story, story.GetComponent<UICanvas>().IsVisible && story.AvatarA.sprite != null ? story.AvatarA.sprite.name : null, () => "story portrait: " + story.AvatarA.sprite.name);
		Image image = Scenes.Dialogue.MainImage;
		Frames.Watch(image, Scenes.Dialogue.GetComponent<UICanvas>().IsVisible ? image.sprite.name : null, () => "dialogue image: " + image.sprite.name);
		foreach (TouchSwipeTutorial t in TouchSwipeTutorial.All)
		{
			float scale = t.Touch.transform.localScale.x;
			string touch = Frames.Watched(t);
			Frames.Watch(t, scale >= 2f ? "presses" : scale <= 0f && touch == "presses" ? "lifts" : touch, () => "swipe hand: " + Frames.Watched(t) + " at " + t.Hand.anchoredPosition);
		}
		foreach (LogEntity e in UnityEngine.Object.FindObjectsOfType<LogEntity>())
			Frames.Watch(e, e.IsOpen ? "open" : null, () => "journal entry opens: " + e.transform.GetChild(1).GetComponent<Text>().text);
	}
}
