/*
 * Shows story screens: a text panel with two avatar images, either next/close buttons or a set of
 * option buttons, an optional voice clip and a character sound effect. Stories arrive through
 * static events that Awake subscribes and OnDestroy removes. onStory fills the panel, builds
 * buttons and sets the game state. Update counts up to a display time derived from voice length
 * and text length, then presses the visible next or close button on stories without options.
 * Stashed stories are shown one per transition end while the game screen is current, and the last
 * reported node effect is reset when the die screen is entered.
 */
using Evdarel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils.Helpers;

public class StoryController : MonoBehaviour
{
    /// <summary>
    /// Receives the localized story text and holds the UITypeWriter component that onStory starts.
    /// </summary>
    public Text TextEl;
    public Image AvatarA;
    public Image AvatarB;
    /// <summary>
    /// Parent of the option buttons; onStory destroys its children before adding buttons for a new
    /// option list.
    /// </summary>
    public RectTransform ButtonHolder;
    public GameObject NextButton;
    public GameObject CloseButton;
    /// <summary>
    /// Searched by CharacterType for both avatar sprite and sound effect; List.Find returns the
    /// first match, so later entries of the same type are never used.
    /// </summary>
    public List<StoryCharacter> Characters;

    public GameObject OptionPrefab;
    /// <summary>
    /// Raised instead of filling the panel when the message is a DialogueView; with no listener the
    /// dialogue is simply not shown.
    /// </summary>
    public static Action<DialogueView> OnDialogue;
    /// <summary>
    /// Raised for each story shown with leaveState false, before the panel is filled.
    /// </summary>
    public static Action<StoryView> OnNewStory;

    public UICanvas StoryGUIControls;

    /// <summary>
    /// Queue: StashStory appends at the end, onTransitionOver takes from the front. It is created
    /// in Awake.
    /// </summary>
    private List<StoryView> StoryStash;

    // Display Time Values
    private float currentDisplayTime = 5;
    private StoryView currentStory;
    private StoryNodeEffect currentNodeEffect;
    private float timeMark;
    /// <summary>
    /// Seconds spent on the current story. onStory and each auto-advance reset it, and it only
    /// grows while the game is not paused.
    /// </summary>
    private float currentCounter = 0;

    // Current Audio
    private AudioObject AO;

    /// <summary>
    /// Defers a story until a transition ends on the game screen instead of showing it now.
    /// </summary>
    public void StashStory(StoryView sv)
    {
        StoryStash.Add(sv);
    }

    /// <summary>
    /// Clearing currentStory stops Update's auto-advance; the panel and controls are hidden, and no
    /// audio is stopped here.
    /// </summary>
    public void AbortStory()
    {
        currentStory = null;
        GetComponent<UICanvas>().Hide();
        StoryGUIControls.Hide();
    }

    /// <summary>
    /// AO holds only the most recent voice clip. Stopping it before a new clip plays keeps two
    /// voice-overs from overlapping; a voice paused by a choice screen (not isPlaying) is stopped too.
    /// </summary>
    public void StopVoiceIfPlaying()
    {
        // AO stays null until the first voice clip is created.
        if (AO != null)
        {
            AO.Source.Stop();
        }
    }

    void Update()
    {
        // Paused frames add nothing to the counter, so paused time never counts toward the display
        // time.
        if (currentStory != null && !GameView.Instance.Paused)
        {
            // only auto proceed stories without options
            if (currentStory.StoryOptions.Count < 1)
            {
                // The advance happens on the first frame after the counter passes the display
                // time, not on the frame it reaches it.
                if (currentCounter <= currentDisplayTime)
                {
                    currentCounter += Time.deltaTime;
                }
                else
                {
                    currentCounter = 0;
                    // Next wins over close. If neither is active, as after onManualStory, the
                    // counter is only reset and the story stays on screen.
                    if (NextButton.activeInHierarchy)
                    {
                        NextButton.GetComponent<Button>().onClick.Invoke();
                    }
                    else if (CloseButton.activeInHierarchy)
                    {
                        // After the level outro the state is set back to it instead of pressing
                        // close; currentStory stays set, so this branch runs again every display
                        // period.
                        if (GameView.Instance.LastState == GameController.State.LEVEL_OUTRO_SCREEN)
                        {
                            GameView.Instance.SetGameState(gameObject.name, GameController.State.LEVEL_OUTRO_SCREEN);
                        }
                        else
                        {
                            CloseButton.GetComponent<Button>().onClick.Invoke();
                            // Cleared after the close click so Update stops advancing.
                            currentStory = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDestroy; otherwise these static events
    /// would keep calling a destroyed controller.
    /// </summary>
    void Awake()
    {
        StoryNodeEffect.OnStory += onStory;
        StoryNodeEffect.OnStashStory += onStashStory;
        StoryNodeEffect.OnNewStoryNodeEffect += onNewStoryNodeEffect;
        AnimationEventRelais.OnStory += onStory;
        UIMethodsGameOver.OnStory += onManualStory;
        UICanvas.OnTransitionOver += onTransitionOver;

        GameController.OnGameStateChanged += onGameStateChanged;
        TerminalView.OnEndGameStory += onStory;

        StoryStash = new List<StoryView>();
    }

    void OnDestroy()
    {
        StoryNodeEffect.OnStory -= onStory;
        StoryNodeEffect.OnStashStory -= onStashStory;
        StoryNodeEffect.OnNewStoryNodeEffect -= onNewStoryNodeEffect;
        AnimationEventRelais.OnStory -= onStory;
        UIMethodsGameOver.OnStory -= onManualStory;
        UICanvas.OnTransitionOver -= onTransitionOver;

        GameController.OnGameStateChanged -= onGameStateChanged;
        TerminalView.OnEndGameStory -= onStory;
    }

    /// <summary>
    /// Entering the die screen calls ResetTriggered on the last node effect reported through
    /// OnNewStoryNodeEffect. Returning to the game screen only forgets it, so a later death resets
    /// nothing.
    /// </summary>
    private void onGameStateChanged(GameController.State e)
    {
        switch (e)
        {
            case GameController.State.DIE_SCREEN:
            {
                if (currentNodeEffect != null)
                {
                    currentNodeEffect.ResetTriggered();
                    currentNodeEffect = null;
                }
                break;
            }
            case GameController.State.GAME_SCREEN:
            {
                currentNodeEffect = null;
                break;
            }
        }
    }

    private void onNewStoryNodeEffect(StoryNodeEffect sne)
    {
        currentNodeEffect = sne;
    }

    /// <summary>
    /// At most one stashed story is shown per transition end, and only while the game screen is
    /// current; in other states the queue is left intact. Two stashed stories therefore need two
    /// transitions back to the game screen.
    /// </summary>
    private void onTransitionOver()
    {
        GameController.State st = GameView.Instance.CurrentState;
        switch (st)
        {
            case GameController.State.GAME_SCREEN:
            {
                if (StoryStash.Count > 0)
                {
                    StoryView sv = StoryStash.First();
                    // Removed before it is shown: a canvas without a transition that hides for the
                    // story ends its transition at once, while CurrentState still reads GAME_SCREEN.
                    StoryStash.RemoveAt(0);
                    onStory(sv, false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Follows NextStory links recursively to the last story in the chain and returns a new
    /// instance of it, not the asset itself.
    /// </summary>
    private StoryView findCurrentLastStory(StoryView sv)
    {
        if (sv.NextStory != null)
        {
            return findCurrentLastStory(sv.NextStory);
        }
        else
        {
            return Instantiate(sv);
        }
    }

    private void onStashStory(StoryView sv)
    {
        Debug.Log("Stash story");
        StashStory(sv);
    }

    /// <summary>
    /// Shows the linked story with leaveState false, so OnNewStory fires and the state may change.
    /// At the end of a chain it does nothing.
    /// </summary>
    public void NextStory()
    {
        if (currentStory.NextStory != null)
        {
            onStory(currentStory.NextStory, false);
        }
    }

    /// <summary>
    /// Takes the larger of the voice clip length and the per-character time multiplied by the
    /// localized text length. The minimum applies only when the text term wins. Example: 0.05 s per
    /// char and 40 chars give 2 s, raised to the minimum if that is 3 s, while a 5 s clip keeps 5
    /// s. No voice and empty text give 0.
    /// </summary>
    private float getDisplayTime(StoryView sv)
    {
        // Get AudioTime
        float displayTime = 0;
        if (sv.VoiceOver != null)
        {
            displayTime = sv.VoiceOver.length;
        }

        // Get Text Duration
        string localizedText = Lang.Instance.GetText(sv.name.ToUpperInvariant());
        int chars = localizedText.Length;
        if (GameView.Instance.runtimeModel.DisplayTimePerCharater * chars > displayTime)
        {
            displayTime = GameView.Instance.runtimeModel.DisplayTimePerCharater * chars;
            if (displayTime < GameView.Instance.runtimeModel.MinimumDisplayDuration)
            {
                displayTime = GameView.Instance.runtimeModel.MinimumDisplayDuration;
            }
        }

        return displayTime;
    }

    /// <summary>
    /// Like onStory, but with no next/close button, no options, no typewriter, no state change and
    /// no OnNewStory; it shows the canvas itself. The counter is not reset here.
    /// </summary>
    private void onManualStory(MessageView mv, bool leaveState)
    {
        StoryView sv = mv as StoryView;

        TextEl.text = string.Empty;

        string localizedText = Lang.Instance.GetText(sv.name.ToUpperInvariant());

        NextButton.SetActive(false);
        CloseButton.SetActive(false);

        currentStory = sv;
        currentDisplayTime = getDisplayTime(sv);
        StoryView.CharacterImageEnum storyImage = Lang.Instance.GetCharacterImage(sv.name.ToUpperInvariant());
        AvatarA.sprite = getCharacterImage(storyImage);
        AvatarB.sprite = getCharacterImage(StoryView.CharacterImageEnum.PLAYER);

        TextEl.text = localizedText;

        GetComponent<UICanvas>().Show();

        if (sv.VoiceOver != null)
        {
            StopVoiceIfPlaying();
            // Created at the main camera's transform. The reference is kept so the next clip or
            // StopVoiceIfPlaying can stop it.
            AO = AudioObject.Create(SFXManager.VocalGroup, sv.VoiceOver, Camera.main.transform);
            AO.Play(1,0);
        }

        // The sound follows the asset's StoryImageType, while the avatar uses the image Lang
        // returns, so the two can belong to different characters.
        AudioClip fx = getCharacterSFX(sv.StoryImageType);
        if (fx != null)
        {
            AudioObject.Play(SFXManager.SFXUI, fx);
        }

        timeMark = Time.time;
    }

    /// <summary>
    /// Dialogues bypass the panel. For stories, leaveState true skips OnNewStory and every
    /// SetGameState call but still refills text, buttons and audio.
    /// </summary>
    private void onStory(MessageView mv, bool leaveState)
    {
        if (mv is DialogueView)
        {
            // in this case we just trigger a popup and return
            StopVoiceIfPlaying();
            if (OnDialogue != null)
            {
                OnDialogue(mv as DialogueView);
            }
            return;
        }

        currentCounter = 0;
        StoryView sv = mv as StoryView;
        if (!leaveState && OnNewStory != null)
        {
            OnNewStory(sv);
        }

        TextEl.text = string.Empty;

        string localizedText = Lang.Instance.GetText(sv.name.ToUpperInvariant());

        // Exactly one of next or close is shown, even for a story that also has options.
        if (sv.NextStory != null)
        {
            NextButton.SetActive(true);
            CloseButton.SetActive(false);
        }
        else
        {
            NextButton.SetActive(false);
            CloseButton.SetActive(true);
        }

        currentStory = sv;
        currentDisplayTime = getDisplayTime(sv);
        StoryView.CharacterImageEnum storyImage = Lang.Instance.GetCharacterImage(sv.name.ToUpperInvariant());
        AvatarA.sprite = getCharacterImage(storyImage);
        AvatarB.sprite = getCharacterImage(StoryView.CharacterImageEnum.PLAYER);

        // Already on the story screen, only stories with options change state. Otherwise the text
        // stays empty while the state is requested and is filled afterwards.
        if (GameView.Instance.CurrentState == GameController.State.STORY_SCREEN)
        {
            TextEl.text = localizedText;

            if (sv.StoryOptions != null && sv.StoryOptions.Count > 0)
            {
                // Destroy takes effect at the end of the frame, so childCount and the child
                // indices stay stable during this loop.
                for (int i = 0; i < ButtonHolder.transform.childCount; i++)
                {
                    Destroy(ButtonHolder.transform.GetChild(i).gameObject);
                }

                foreach(StoryOption so in sv.StoryOptions)
                {
                    // Options whose action is CLOSE get no button.
                    if (so.StoryAction.StoryActionType == StoryOptionAction.StoryActionEnum.CLOSE)
                    {
                        continue;
                    }

                    GameObject go = Instantiate(OptionPrefab, Vector3.zero, Quaternion.identity);
                    go.transform.SetParent(ButtonHolder.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.GetChild(0).gameObject.GetComponent<Text>().text = Lang.Instance.GetText(so.StoryOptionText);
                    Button b = go.GetComponent<Button>();
                    // Since C# 5 each foreach iteration has its own variable, so every button
                    // targets its own option. A click shows TargetView with leaveState false, and
                    // a DialogueView target raises OnDialogue instead.
                    b.onClick.AddListener(delegate {
                        onStory(so.StoryAction.TargetView, false);
                    });
                } 

                if (!leaveState)
                {
                    GameView.Instance.SetGameState(gameObject.name, GameController.State.STORY_SCREEN_CHOICE);
                }
            }
        }
        else
        {
            TextEl.text = string.Empty;

            if (sv.StoryOptions != null && sv.StoryOptions.Count > 0)
            {
                for (int i = 0; i < ButtonHolder.transform.childCount; i++)
                {
                    Destroy(ButtonHolder.transform.GetChild(i).gameObject);
                }

                foreach (StoryOption so in sv.StoryOptions)
                {
                    if (so.StoryAction.StoryActionType == StoryOptionAction.StoryActionEnum.CLOSE)
                    {
                        continue;
                    }

                    GameObject go = Instantiate(OptionPrefab, Vector3.zero, Quaternion.identity);
                    go.transform.SetParent(ButtonHolder.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.GetChild(0).gameObject.GetComponent<Text>().text = Lang.Instance.GetText(so.StoryOptionText);
                    Button b = go.GetComponent<Button>();
                    b.onClick.AddListener(delegate {
                        onStory(so.StoryAction.TargetView, false);
                    });
                }

                if (!leaveState)
                {
                    GameView.Instance.SetGameState(gameObject.name, GameController.State.STORY_SCREEN_CHOICE);
                }
            }
            else
            {
                if (!leaveState)
                {
                    // A story without options outside the story screen requests the plain story
                    // state.
                    GameView.Instance.SetGameState(gameObject.name, GameController.State.STORY_SCREEN);
                }
            }
            TextEl.text = localizedText;
        }
        // The text is typed out at the game model's TypewriterSpeed.
        TextEl.GetComponent<UITypeWriter>().StartTypeWriting(localizedText);

        if (sv.VoiceOver != null)
        {
            // The previous voice is stopped only when the new story has a clip; a story without
            // voice leaves the earlier clip playing.
            StopVoiceIfPlaying();
            AO = AudioObject.Create(SFXManager.VocalGroup, sv.VoiceOver, Camera.main.transform);
            AO.Play(1,0);
        }

        AudioClip fx = getCharacterSFX(sv.StoryImageType);
        if (fx != null)
        {
            AudioObject.Play(SFXManager.SFXUI, fx);
        }

        timeMark = Time.time;
    }

    /// <summary>
    /// Returns null when no character has that type or its image is missing.
    /// </summary>
    public Sprite GetCharacterImage(StoryView.CharacterImageEnum charEnum)
    {
        return getCharacterImage(charEnum);
    }

    private Sprite getCharacterImage(StoryView.CharacterImageEnum charEnum)
    {
        StoryCharacter sc = Characters.Find(ch => ch.CharacterType.Equals(charEnum));
        if (sc != null && sc.CharacterImage != null)
        {
            return sc.CharacterImage;
        }

        return null;
    }
    
    private AudioClip getCharacterSFX(StoryView.CharacterImageEnum charEnum)
    {
        StoryCharacter sc = Characters.Find(ch => ch.CharacterType.Equals(charEnum));
        if (sc != null && sc.SFX != null)
        {
            return sc.SFX;
        }

        return null;
    }

    /// <summary>
    /// Sum of two string hashes. The suffixes usually make (A,B) and (B,A) hash differently, and
    /// the sum wraps on overflow under default unchecked arithmetic.
    /// </summary>
    private int getConstellationHash(StoryView.CharacterImageEnum a, StoryView.CharacterImageEnum b)
    {
        string first = a.ToString() + "first";
        string second = b.ToString() + "second";
        return first.GetHashCode() + second.GetHashCode();
    }
}
