/*
 * Button, toggle and slider handlers for the game, pause, level-select, level-detail and options
 * screens, gathered in one MonoBehaviour. Most navigation handlers pass a target state and this
 * GameObject's name to GameView.Instance.SetGameState, so which screen shows is decided by the
 * shared game state. Options handlers store values through BFPlayerPrefs, apply them to the audio
 * mixer or camera manager, and then raise the static OnSettingsChanged action. Start reads those
 * stored values back into the controls. Each coroutine (icon spin, scroll centering, snap check,
 * bar fill, error flash) is kept in a field, and that field is used to stop the previous run
 * before a new one starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Evdarel;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Helpers = Utils.Helpers;

/// <summary>
/// The Start setup methods skip any control that is null, so a component with only some screen
/// groups assigned still starts. Most public handlers use their fields without such checks, so each
/// handler needs its own screen's references assigned.
/// </summary>
public class UIMethods : MonoBehaviour
{
    // GAME SCREEN
    [Header("Game Screen Settings")]
    public float FeedbackDuration;
    /// <summary>
    /// Sampled with progress from 0 to 1. The result is the lerp factor between the start and end
    /// Euler angles.
    /// </summary>
    public AnimationCurve RotationEasing;
    public GameObject AbilityIcon;
    /// <summary>
    /// Searched by getIconContainerByModel for the entry whose AbilityToCheck matches. The Image on
    /// the first match is the one that flashes red.
    /// </summary>
    public List<AbilityProgressChecker> AllAbilityContainers;

    // LEVEL SELECT SCREEN
    [Header("Level Select Settings")]
    public ScrollRect ScrollView;
    /// <summary>
    /// Holds the running centerRoutine so the next CenterLevel can stop it; two runs would
    /// otherwise both write the scrollbar value.
    /// </summary>
    private IEnumerator levelMoveRoutine;
    public float LevelMoveDuration = 0.4f;
    public AnimationCurve LevelMoveEasing;
    /// <summary>
    /// The level last passed to CenterLevel, or null before the first call. Its entry is recoloured
    /// back to LevelUnSelected when another level is centered, and LoadCurrentLevel loads it.
    /// </summary>
    private LevelModel currentLevelSelected;
    public Image LeftArrow, RightArrow;
    public Color LevelSelected, LevelUnSelected;
    public Button PlayButton;
    public Button BackButton;
    public bool SelectLatestLevel;
    private bool scrollViewSnapped;
    /// <summary>
    /// True while centerRoutine animates the scrollbar. The scrollbar value changes made by that
    /// animation therefore do not start another snap check.
    /// </summary>
    private bool isScrolling;
    /// <summary>
    /// Set only by SetLevelByModal. ClearLevelProgress and LoadSelectedLevelImmediately read it, so
    /// the detail modal must have been filled first.
    /// </summary>
    private LevelModel levelToLoad;
    /// <summary>
    /// Shown whenever the level-select PlayButton is disabled, and hidden when it is enabled.
    /// </summary>
    public GameObject Lock;

    // LEVEL DETAIL SCREEN MODAL
    [Header("Level Detail Settings")]
    public GameObject IconPrefab;

    public Image LevelImage;
    public Text LevelName, LevelText;
    public RectTransform AbilityRect;
    public Text PercentageProgress, FoundSecrets;
    public Image BarPercentageProgress, BarFoundSecrets;
    /// <summary>
    /// Shapes both progress bar fills and the height growth of the level-name container in
    /// adjustBarsRoutine.
    /// </summary>
    public AnimationCurve BarFillEasing;
    public GameObject SingleLevelNameContainer;
    /// <summary>
    /// Looked up in Start as the Text on child index 1 of SingleLevelNameContainer.
    /// </summary>
    private Text SingleLevelName;
    public Text LevelTime;

    // OPTIONS SCREEN
    [Header("Options Settings")]
    public Toggle DevModeToggle;

    public Toggle PinchToZoomToggle;
    public Toggle NodeVizToggle;
    public Toggle MultiMoveToggle;
    public Toggle PlayerGuidanceToggle;
    public Text CurrentLanguage;
    public Slider SFXSlider;
    public Slider MusicSlider;
    public Slider VoiceSlider ;
    /// <summary>
    /// Holds the integers 0, 1 and 2, which select the "00_LOW", "00_MEDIUM" and "00_HIGH" labels
    /// and the matching camera post-processing call.
    /// </summary>
    public Slider BatterySlider;
    public Text SFXPercent;
    public Text MusicPercent;
    public Text VoicePercent;
    public Text BatteryModeText;
    /// <summary>
    /// These three buttons show the input mode: the active one gets a white normal colour and the
    /// other two get gray.
    /// </summary>
    public Button DefaultInput;
    public Button LeftHandMode;
    public Button RightHandMode;

    // PAUSE/LOG SCREEN
    [Header("Pause/Log Settings")]
    public Image[] Tabs;

    public GameObject[] TabContents;
    public Color ActiveTab;
    public Color InactiveTab;
    /// <summary>
    /// When set, Start opens tab 0.
    /// </summary>
    public bool SelectFirstTab;

    [Header("SFX")]
    public AudioClip[] RandomSFX;

    [Header("SFX")]
    public AudioClip[] RandomVoice;
    /// <summary>
    /// The AudioObject of the last random SFX preview. It is stopped and destroyed before the next
    /// preview is created, so previews never overlap.
    /// </summary>
    private Helpers.AudioObject AOSFX;
    private Helpers.AudioObject AOVoice;


    // ACTIONS
    public static Action OnSettingsChanged;


    /// <summary>
    /// Fetched lazily by ResumeFromStory the first time it is needed.
    /// </summary>
    private UICanvas myCanvas;
    private GameObject cinemachineCam;
    private IEnumerator rotateIconRoutine;
    private IEnumerator snapChecker;
    private GameObject currentSelectedLevel;
    private IEnumerator barRoutine;
    private IEnumerator errorFlash;
    private Image currentFlash;
    /// <summary>
    /// The flashed Image's colour from before the flash. It is restored when a flash ends or is cut
    /// short.
    /// </summary>
    private Color originalContainerCol;
    public bool IsScrolling
    {
        get { return isScrolling; }
        set { isScrolling = value; }
    }


    /// <summary>
    /// Passes the slot number straight to PlayerProgress.SetSlot.
    /// </summary>
    public void SetSaveSlot(int i)
    {
        PlayerProgress.SetSlot(i);

    }

    /// <summary>
    /// Clears stored progress for levelToLoad's build index, which requires SetLevelByModal to have
    /// run.
    /// </summary>
    public void ClearLevelProgress()
    {
        LevelProgress.Clear(levelToLoad.UnityScene.BuildIndex);
    }


    /// <summary>
    /// Random.Range with ints excludes its upper bound, so three clips give index 0, 1 or 2. The
    /// array needs at least one clip for the lookup to succeed.
    /// </summary>
    public void PlayRandomSFX()
    {
        if (AOSFX != null)
        {
            AOSFX.Stop();
            Destroy(AOSFX.gameObject);
        }

        int sfxIndex = UnityEngine.Random.Range(0, RandomSFX.Length);
        AOSFX = Helpers.AudioObject.Create(SFXManager.SFXGroup, RandomSFX[sfxIndex]);
        AOSFX.Play(1.0f);
    }

    /// <summary>
    /// Same as PlayRandomSFX, but for RandomVoice on the vocal mixer group, tracked in AOVoice.
    /// </summary>
    public void PlayRandomVoice()
    {
        if (AOVoice != null)
        {
            AOVoice.Stop();
            Destroy(AOVoice.gameObject);
        }

        int voiceIndex = UnityEngine.Random.Range(0, RandomVoice.Length);
        AOVoice = Helpers.AudioObject.Create(SFXManager.VocalGroup, RandomVoice[voiceIndex]);
        AOVoice.Play(1.0f);
    }

    public void ConfirmSFX()
    {
        Helpers.AudioObject.Play(SFXManager.SFXUI, SFXManager.Instance.ConfirmPositiv);
    }

    public void AbortSFX()
    {
        Helpers.AudioObject.Play(SFXManager.SFXUI, SFXManager.Instance.AbortNegativ);
    }

    /// <summary>
    /// Forwards the flag unchanged to the player's SetSwipePause.
    /// </summary>
    public void TempToggleSwipe(bool allow)
    {
        GameView.Instance.Player.SetSwipePause(allow);
    }


    public void SetGameState(GameController.State newState)
    {
        GameView.Instance.SetGameState(gameObject.name, newState);
    }

    /// <summary>
    /// For UI events that can only pass an int. The cast is unchecked, so the number must match a
    /// defined State value.
    /// </summary>
    public void SetGameState(int newState)
    {
        GameController.State state = (GameController.State) newState;
        GameView.Instance.SetGameState(gameObject.name, state);
    }

    public void Pause()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.PAUSE_SCREEN);
    }

    /// <summary>
    /// If the ability screen is open, its icon is spun back first. The target state is
    /// LEVELSTART_SCREEN while the intro runs and GAME_SCREEN otherwise.
    /// </summary>
    public void Resume()
    {
        // outro-skip
        if (GameView.Instance.CurrentState == GameController.State.ABILITY_SCREEN)
        {
            rotateClose();
        }

        if (IntroSkipController.InIntro)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.LEVELSTART_SCREEN);
        }
        else
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
        }
    }

    /// <summary>
    /// During the intro this returns to LastState, after a level outro it returns to the outro, and
    /// in all other cases it goes to the game screen. The canvas is hidden after the state change.
    /// </summary>
    public void ResumeFromStory()
    {
        if (myCanvas == null)
        {
            myCanvas = GetComponent<UICanvas>();
        }

        if (IntroSkipController.InIntro)
        {
            GameView.Instance.SetGameState(gameObject.name, GameView.Instance.LastState);
        }
        else if (GameView.Instance.LastState == GameController.State.LEVEL_OUTRO_SCREEN)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.LEVEL_OUTRO_SCREEN);
        }
        else
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
        }

        myCanvas.Hide();
    }

    public void Restart()
    {
        GameView.Instance.ResetMe(true);
    }


    public void Checkpoint()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.CONFIRM_CHECKPOINT);
    }

    public void ReallyLoadCheckpoint()
    {
        GameView.Instance.FadeToBlack();
        GameView.Instance.Reset(GameController.State.GAME_SCREEN, 1.2f, false);
    }

    /// <summary>
    /// Works as a toggle: entering the ability screen spins the icon open, and leaving it spins the
    /// icon closed.
    /// </summary>
    public void ShowAbilities()
    {
        if (GameView.Instance.CurrentState != GameController.State.ABILITY_SCREEN)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.ABILITY_SCREEN);
            rotateOpen();
        }
        else
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
            rotateClose();
        }
    }


    /// <summary>
    /// Spins from 0 to 810 degrees on Z, which is two and a quarter turns. The Euler vectors are
    /// lerped rather than quaternions, so every full turn is visible.
    /// </summary>
    private void rotateOpen()
    {
        if (rotateIconRoutine != null)
        {
            StopCoroutine(rotateIconRoutine);
        }

        // The first argument is the target and the second is the origin.
        rotateIconRoutine = rotateAbilityIconRoutine(new Vector3(0, 0, 810), new Vector3(0, 0, 0));
        StartCoroutine(rotateIconRoutine);
    }

    /// <summary>
    /// Spins from -810 degrees back to 0.
    /// </summary>
    private void rotateClose()
    {
        if (rotateIconRoutine != null)
        {
            StopCoroutine(rotateIconRoutine);
        }

        rotateIconRoutine = rotateAbilityIconRoutine(new Vector3(0, 0, 0), new Vector3(0, 0, -810));
        StartCoroutine(rotateIconRoutine);
    }

    /// <summary>
    /// Each frame, elapsed time is mapped to 0..1, eased, and used to lerp the Euler angles. With
    /// FeedbackDuration 0.5, at 0.25 s the progress is 0.5 before easing.
    /// </summary>
    IEnumerator rotateAbilityIconRoutine(Vector3 targetRot, Vector3 originRot)
    {
        float currentFeedbackTime = 0;

        while (currentFeedbackTime < FeedbackDuration)
        {
            float perc = Mathf.InverseLerp(0, FeedbackDuration, currentFeedbackTime);
            float easingValue = RotationEasing.Evaluate(perc);
            Vector3 newRot = Vector3.Lerp(originRot, targetRot, easingValue);
            AbilityIcon.transform.rotation = Quaternion.Euler(newRot);
            // Waits one frame. Time is added after the wait, so the first frame shows progress 0.
            yield return 0;
            currentFeedbackTime += Time.deltaTime;
        }

        // The loop ends before progress reaches 1, so the exact target is set here.
        AbilityIcon.transform.rotation = Quaternion.Euler(targetRot);
    }


    /// <summary>
    /// From the game screen this opens pause. From any other state it returns to GameView's
    /// LastState.
    /// </summary>
    public void Back()
    {
        if (GameView.Instance.CurrentState == GameController.State.GAME_SCREEN)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.PAUSE_SCREEN);
        }
        else
        {
            GameView.Instance.SetGameState(gameObject.name, GameView.Instance.LastState);
        }
    }


    public void BackToMenu()
    {
        
        // The active scene's name decides the result: "00_START" leads to the main menu, and every
        // other scene leads to the pause screen.
        if(SceneManager.GetActiveScene().name=="00_START")
            GameView.Instance.SetGameState(gameObject.name, GameController.State.MAINMENU_SCREEN);
        else
            GameView.Instance.SetGameState(gameObject.name, GameController.State.PAUSE_SCREEN);
    }

    public void UnlockAllLevelsAndAbilities()
    {
        LevelManager.Instance.UnlockAllEverything();
    }

    public void UnlockAllLevels()
    {
        LevelManager.Instance.UnlockAllLevels();
    }

    public void UnlockUntilHere()
    {
        LevelManager.Instance.UnlockUntilHere();
    }

    /// <summary>
    /// An index outside the array range leaves every tab inactive.
    /// </summary>
    public void ShowTab(int tabIndex)
    {
        for (int i = 0; i < Tabs.Length; i++)
        {
            if (i == tabIndex)
            {
                Tabs[i].color = ActiveTab;
                TabContents[i].SetActive(true);
            }
            else
            {
                Tabs[i].color = InactiveTab;
                TabContents[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Refreshes the battery-mode label when the language changes.
    /// </summary>
    void onLangUpdate()
    {
        updateBatterySliderLang();
    }

    /// <summary>
    /// Lang.OnLanguageUpdate is static and would keep a reference to this component, so OnDestroy
    /// removes the same handler.
    /// </summary>
    void Awake()
    {
        Lang.OnLanguageUpdate += onLangUpdate;
    }

    /// <summary>
    /// The lookups run first, then the stored settings are applied. setInputModeFromPlayerPrefs
    /// goes through the Set*Input handlers, which write the mode back and raise OnSettingsChanged.
    /// </summary>
    private void Start()
    {
        if (SingleLevelNameContainer != null)
        {
            SingleLevelName = SingleLevelNameContainer.transform.GetChild(1).gameObject.GetComponent<Text>();
        }

        if (SelectFirstTab)
        {
            ShowTab(0);
        }

        setTogglesFromPlayerPrefs();
        setVolumesFromPlayerPrefs();
        setInputModeFromPlayerPrefs();
        setBatteryModeFromPlayerPrefs();

        if (CurrentLanguage != null)
        {
            // The current language enum name is used as the text key, so the label shows that
            // language's localized name.
            CurrentLanguage.text = Lang.Instance.GetText(Lang.Instance.CurrentLanguage.ToString());
        }
    }

    void OnDestroy()
    {
        Lang.OnLanguageUpdate -= onLangUpdate;
    }


    public void ContinueGame()
    {
        int lvl = PlayerProgress.CurrentProgress.Level;
        // Loads the last visited level rather than the highest reached level.
        LevelLoader.Instance.Load(PlayerProgress.CurrentProgress.LastVisitedLevel,
            GameController.State.LEVELSTART_SCREEN);
    }

    /// <summary>
    /// If any progress exists (Level above 0), the confirmation state opens and buildIndex is not
    /// kept. Otherwise the level loads at once.
    /// </summary>
    public void StartNewGame(int buildIndex)
    {
        if (PlayerProgress.CurrentProgress.Level > 0)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.NEWGAME_CONFIRM);
        }
        else
        {
            ReallyStartNewGame(buildIndex);
        }
    }

    public void ContinueAfterLoad()
    {
        LevelLoader.Instance.SetTriggerLoose();
    }


    /// <summary>
    /// Uses the same confirmation state as StartNewGame.
    /// </summary>
    public void DeleteSaveGame()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.NEWGAME_CONFIRM);
    }

    public void ReallyDeleteSaveGame()
    {
        // Clears the progress, level progress and log data (which writes fresh files), then deletes
        // the whole persistent data folder.
        PlayerProgress.ClearProgress();
        LevelProgress.ClearAll();
        LogController.DeleteLogData();

        // The clearing calls above write fresh files first, and the recursive delete then removes
        // them with the folder. The existence check avoids an exception when the folder is absent.
        if (Directory.Exists(Application.persistentDataPath + "/"))
        {
            Directory.Delete(Application.persistentDataPath + "/", true);
        }
    }

    public void ReallyStartNewGame(int buildIndex)
    {
        LevelLoader.Instance.Load(buildIndex, GameController.State.LEVELSTART_SCREEN);
    }


    public void LoadLevel(LevelModel level)
    {
        LevelLoader.Instance.Load(level.UnityScene.BuildIndex, GameController.State.LEVELSTART_SCREEN);
    }

    /// <summary>
    /// Hooked to the level scrollbar's value change. It stops any pending snap check and, if the
    /// change came neither from centering nor from a held finger or mouse, starts a new one.
    /// </summary>
    public void onLevelSelectSliderChange()
    {
        if (!gameObject.activeInHierarchy) return;

        // if the Scrollview was previously snapped but got unsanpped, set the bool
        scrollViewSnapped = false;

        // hide the arrows on the outer ends
        float sliderValue = ScrollView.horizontalScrollbar.value;

        // A value of 0 means fully left and 1 means fully right; the arrow at the reached end is
        // hidden.
        if (sliderValue <= 0) LeftArrow.enabled = false;
        else LeftArrow.enabled = true;
        if (sliderValue >= 1) RightArrow.enabled = false;
        else RightArrow.enabled = true;

        if (snapChecker != null) StopCoroutine(snapChecker);

        // While a finger or mouse is held, no check starts. The value changes that follow the
        // release, from inertia, then start one.
        if (!isScrolling && Input.touchCount < 1 && !Input.GetMouseButton(0))
        {
            PlayButton.interactable = false;
            Lock.SetActive(true);
            // Waits at most 6 seconds for the horizontal velocity to fall below 150 before
            // snapping.
            snapChecker = checkForSnapPossibility(ScrollView, 6f, 150f);
            StartCoroutine(snapChecker);
        }
    }

    /// <summary>
    /// Snaps as soon as the speed is below the threshold, or when time runs out. Because the speed
    /// is tested before the first wait, a slow scroll snaps in the same frame.
    /// </summary>
    IEnumerator checkForSnapPossibility(ScrollRect sr, float duration, float threshold)
    {
        float currTime = 0f;

        while (currTime < duration)
        {
            if (Math.Abs(sr.velocity.x) < threshold)
            {
                break;
            }

            yield return 0;
            currTime += Time.deltaTime;
        }

        snapScrollRectToPosition(sr);
        snapChecker = null;
    }

    private void snapScrollRectToPosition(ScrollRect sr)
    {
        // Maps the 0..1 scrollbar value to the nearest child. With 5 children and a value of 0.6,
        // 0.6 * 4 = 2.4, which gives child 2. Mathf.RoundToInt sends exact .5 values to the even
        // neighbour.
        int roundedPosition = Mathf.RoundToInt((sr.horizontalScrollbar.value) * (sr.content.childCount - 1));
        // Each content child needs a Button; its onClick is run as if that entry had been clicked.
        sr.content.GetChild(roundedPosition).GetComponent<Button>().onClick.Invoke();
    }


    public void LoadCurrentLevel()
    {
        LoadLevel(currentLevelSelected);
    }

    // Aktuelles Level in die Mitte scrollen
    public void CenterLevel(LevelModel lm)
    {
        // Set before anything moves so the scrollbar changes made here do not start a snap check.
        // centerRoutine clears it when it finishes.
        isScrolling = true;

        Transform container = ScrollView.content.transform;
        int maxIndex = container.childCount - 1;

        // Content child i stands for build index i + 1, so build index 1 is child 0.
        // Transform.GetChild throws on an out-of-range index rather than returning null.
        if (currentLevelSelected != null && container.GetChild(currentLevelSelected.UnityScene.BuildIndex - 1) != null)
        {
            // Define old text color
            MaskableGraphic[] previousGraphics = container.GetChild(currentLevelSelected.UnityScene.BuildIndex - 1)
                .GetComponentsInChildren<MaskableGraphic>();

            foreach (MaskableGraphic graph in previousGraphics)
            {
                graph.color = LevelUnSelected;
            }
        }

        currentLevelSelected = lm;
        int actualIndex = currentLevelSelected.UnityScene.BuildIndex - 1;
        // Define new text color
        MaskableGraphic[] selectedGraphics = container.GetChild(actualIndex).GetComponentsInChildren<MaskableGraphic>();

        foreach (MaskableGraphic graph in selectedGraphics)
        {
            graph.color = LevelSelected;
        }


        // The child index becomes a scrollbar position. With 5 children and build index 3, index 2
        // of max 4 gives 0.5.
        float pos = Mathf.InverseLerp(0, maxIndex, actualIndex);

        if (levelMoveRoutine != null)
        {
            StopCoroutine(levelMoveRoutine);
        }


        bool devMode = BFPlayerPrefs.GetInt("devmode", 0) > 0 ? true : false;

        if (!devMode)
        {
            // Outside dev mode, a level is playable if recorded progress has reached its build
            // index. Build index 1 is always playable.
            if (PlayerProgress.CurrentProgress.Level >= lm.UnityScene.BuildIndex || lm.UnityScene.BuildIndex == 1)
            {
                PlayButton.interactable = true;
                Lock.SetActive(false);
            }
            else
            {
                PlayButton.interactable = false;
                Lock.SetActive(true);
            }
        }
        else
        {
            PlayButton.interactable = true;
            Lock.SetActive(false);
        }

        levelMoveRoutine = centerRoutine(LevelMoveDuration, LevelMoveEasing, ScrollView, pos);
        StartCoroutine(levelMoveRoutine);
        scrollViewSnapped = true;
    }

    /// <summary>
    /// Eases the scrollbar from its value at start to newScrollPos over duration, then sets the
    /// exact value and clears isScrolling.
    /// </summary>
    IEnumerator centerRoutine(float duration, AnimationCurve easing, ScrollRect scrollView, float newScrollPos)
    {
        float currentTime = 0f;
        float currentFloatPos = scrollView.horizontalScrollbar.value;

        while (currentTime < duration)
        {
            float perc = Mathf.InverseLerp(0, duration, currentTime);
            float easingValue = easing.Evaluate(perc);
            scrollView.horizontalScrollbar.value = Mathf.Lerp(currentFloatPos, newScrollPos, easingValue);

            yield return 0;
            currentTime += Time.deltaTime;
        }

        scrollView.horizontalScrollbar.value = newScrollPos;
        isScrolling = false;
    }


    public void GoToMainMenu()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.CONFIRM_MAINMENU);
    }

    public void ReallyGoToMainMenu()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.MAINMENU_SCREEN);
    }

    public void GoToOptions()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.OPTIONS_SCREEN);
    }

    public void GoToCredits()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.CREDITS_SCREEN);
    }

    public void GoToSecretTexts()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.MAINMENU_SECRETS_OVERVIEW);
    }

    public void GoToLevelSelection()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.LEVEL_SELECT_SCREEN);
    }


    public void GoToLevelDetail()
    {
        GameView.Instance.SetGameState(gameObject.name, GameController.State.LEVEL_DETAIL_SCREEN);
    }


    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same during the loop
    /// and every old icon is reached.
    /// </summary>
    void clearDetailIcons()
    {
        for (int i = 0; i < AbilityRect.childCount; i++)
        {
            Destroy(AbilityRect.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The Play button is disabled right after the load starts, so a second tap cannot start
    /// another load.
    /// </summary>
    public void LoadSelectedLevelImmediately()
    {
        if (levelToLoad != null)
        {
            LevelLoader.Instance.Load(levelToLoad.UnityScene.BuildIndex, GameController.State.LEVELSTART_SCREEN);
            PlayButton.interactable = false;
        }
    }

    public void SetLevelByModal(LevelModel mod)
    {
        levelToLoad = mod;

        int buildIndex = mod.UnityScene.BuildIndex;

        bool devMode = BFPlayerPrefs.GetInt("devmode", 0) > 0 ? true : false;

        // Unlike CenterLevel, there is no special case for build index 1 here. Child 1 of
        // PlayButton is the lock marker shown while locked.
        if (buildIndex <= PlayerProgress.CurrentProgress.Level || devMode)
        {
            PlayButton.interactable = true;
            PlayButton.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            PlayButton.interactable = false;
            PlayButton.transform.GetChild(1).gameObject.SetActive(true);
        }


        clearDetailIcons();

        for (int i = 0; i < mod.AbilitiesInThisLevel.Count; i++)
        {
            // Keycard abilities get no icon. Owned abilities show in full colour, and the others
            // at alpha 0.4.
            if (mod.AbilitiesInThisLevel[i].MyAbility == AbilityModel.AbilityTypeEnum.KEYCARD)
                continue;

            GameObject go = Instantiate(IconPrefab, transform.position, Quaternion.identity);

            Image colIm = go.transform.GetChild(0).gameObject.GetComponent<Image>();
            colIm.sprite = mod.AbilitiesInThisLevel[i].AbilityIcon;

            // Reparenting keeps the world transform, so the scale is reset to one afterwards to
            // match the layout.
            go.transform.SetParent(AbilityRect.transform, true);
            go.transform.localScale = Vector3.one;

            if (PlayerProgress.HasAbility(mod.AbilitiesInThisLevel[i]))
            {
                colIm.color = mod.AbilitiesInThisLevel[i].AbilityColor;
            }
            else
            {
                Color col = mod.AbilitiesInThisLevel[i].AbilityColor;
                col.a = 0.4f;
                colIm.color = col;
            }
        }


        // Load stats
        LevelStats actualStats = PlayerProgress.CurrentProgress.LevelInfo[buildIndex - 1];

        // Times
        int minutes = Mathf.FloorToInt(actualStats.LevelTime / 60f);
        // LevelInfo is indexed by build index minus 1. With 125.7 seconds, minutes = 2 and seconds
        // = floor(125.7 - 120) = 5, shown as "2 min 5 sec".
        int seconds = Mathf.FloorToInt(actualStats.LevelTime - minutes * 60);
        LevelTime.text = minutes + " min " + seconds + " sec";

        // Adjust Bars
        adjustBars(mod);
    }

    /// <summary>
    /// The total number of secrets is the sum of SecretWords lengths across the level's secrets.
    /// The name container is hidden and emptied so adjustBarsRoutine can reveal it again.
    /// </summary>
    private void adjustBars(LevelModel mod)
    {
        int buildIndex = mod.UnityScene.BuildIndex;

        int allSecrets = 0;

        // secrets
        foreach (SecretTextModel snippet in mod.Secrets)
        {
            allSecrets += snippet.SecretWords.Length;
        }

        // Load stats
        LevelStats actualStats = PlayerProgress.CurrentProgress.LevelInfo[buildIndex - 1];

        SingleLevelNameContainer.SetActive(false);
        SingleLevelName.text = string.Empty;
        SingleLevelName.enabled = false;

        if (actualStats != null)
        {
            // percentage
            PercentageProgress.text = Mathf.RoundToInt(actualStats.NodePercentage) + "%";

            // secrets
            FoundSecrets.text = actualStats.FoundSecretTexts.Count + " / " + allSecrets;

            if (barRoutine != null)
                StopCoroutine(barRoutine);

            // Progress is rounded to a whole percent before scaling, so 67.6 gives 68 and then
            // 0.68. For secrets, 3 of 12 gives 0.25, and a total of 0 gives 0.
            barRoutine = adjustBarsRoutine(0.5f, Mathf.RoundToInt(actualStats.NodePercentage) / 100f,
                Mathf.InverseLerp(0, allSecrets, actualStats.FoundSecretTexts.Count), mod);

            StartCoroutine(barRoutine);
        }
        else
        {
            // Without stats, labels and bars are set to zero at once, with no animation.
            PercentageProgress.text = "0%";
            FoundSecrets.text = "0 / " + allSecrets;
            BarPercentageProgress.fillAmount = 0;
            BarFoundSecrets.fillAmount = 0;
        }
    }

    /// <summary>
    /// The bars animate from their current fill, so switching levels moves them from the previous
    /// level's values. At the same time, container child 0 grows from height 0 to 80.
    /// </summary>
    IEnumerator adjustBarsRoutine(float duration, float percentTarget, float secretsTarget, LevelModel mod)
    {
        float currentTime = 0f;
        float currPercent = BarPercentageProgress.fillAmount;
        float currSecrets = BarFoundSecrets.fillAmount;

        RectTransform rect = SingleLevelNameContainer.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
        Vector2 startSize = rect.sizeDelta;
        startSize.y = 0;
        Vector2 endSize = startSize;
        endSize.y = 80;

        SingleLevelNameContainer.SetActive(true);

        while (currentTime < duration)
        {
            float perc = Mathf.InverseLerp(0, duration, currentTime);
            float easingValue = BarFillEasing.Evaluate(perc);
            BarPercentageProgress.fillAmount = Mathf.Lerp(currPercent, percentTarget, easingValue);
            BarFoundSecrets.fillAmount = Mathf.Lerp(currSecrets, secretsTarget, easingValue);
            rect.sizeDelta = Vector2.Lerp(startSize, endSize, easingValue);

            yield return 0;
            currentTime += Time.deltaTime;
        }

        BarPercentageProgress.fillAmount = percentTarget;
        BarFoundSecrets.fillAmount = secretsTarget;
        rect.sizeDelta = endSize;

        // The localized name is typed out only after the fill completes.
        SingleLevelName.enabled = true;
        string localizedName = Lang.Instance.GetText(mod.LevelName);
        SingleLevelName.GetComponent<UITypeWriter>().StartTypeWriting(localizedName);
        barRoutine = null;
    }


    public void NextLang()
    {
        Lang.Instance.NextLanguage();
        CurrentLanguage.text = Lang.Instance.GetText(Lang.Instance.CurrentLanguage.ToString());
    }

    public void PreviousLang()
    {
        Lang.Instance.PreviousLanguage();
        CurrentLanguage.text = Lang.Instance.GetText(Lang.Instance.CurrentLanguage.ToString());
    }

    /// <summary>
    /// The pinch-to-zoom toggle always starts off, whatever is stored. The stored defaults are 1
    /// for multimove and nodeviz and 0 for devmode.
    /// </summary>
    private void setTogglesFromPlayerPrefs()
    {
        if (PinchToZoomToggle != null)
        {
            // hidden now
            int pinchtozoom = 0;
            PinchToZoomToggle.isOn = pinchtozoom > 0 ? true : false;
        }

        if (MultiMoveToggle != null)
        {
            int multimove = BFPlayerPrefs.GetInt("multimove", 1);
            MultiMoveToggle.isOn = multimove > 0 ? true : false;
        }

        if (NodeVizToggle != null)
        {
            int nodeviz = BFPlayerPrefs.GetInt("nodeviz", 1);
            NodeVizToggle.isOn = nodeviz > 0 ? true : false;
        }
        if (DevModeToggle != null) DevModeToggle.isOn = BFPlayerPrefs.GetInt("devmode", 0) > 0;
    }
    
    /// <summary>
    /// Acts as a toggle between the cheat menu and the game screen.
    /// </summary>
    public void ToggleCheatState()
    {
        if (GameView.Instance.CurrentState == GameController.State.CHEAT_MENU)
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
        else
            GameView.Instance.SetGameState(gameObject.name, GameController.State.CHEAT_MENU);
    }

    /// <summary>
    /// The mode used is the one read with default 0. A value of 0 selects low, 2 selects high, and
    /// any other value selects medium, each with its camera post-processing call.
    /// </summary>
    private void updateBatterySliderLang()
    {
        if (BatterySlider == null) return;

        int batterymode = BFPlayerPrefs.GetInt("batterymode", 1);

        batterymode = BFPlayerPrefs.GetInt("batterymode", 0);

        if (batterymode == 0)
        {
            BatteryModeText.text = Lang.Instance.GetText("00_LOW");
            Evdarel.CameraManagement.CameraManager.Instance.DisablePostProcessing();
        }
        else if (batterymode == 2)
        {
            BatteryModeText.text = Lang.Instance.GetText("00_HIGH");
            Evdarel.CameraManagement.CameraManager.Instance.EnableAmbientOcclusion();
        }
        else
        {
            BatteryModeText.text = Lang.Instance.GetText("00_MEDIUM");
            Evdarel.CameraManagement.CameraManager.Instance.ResetPostProcessing();
        }
    }

    /// <summary>
    /// Does the same as updateBatterySliderLang and also moves the slider to the stored mode.
    /// </summary>
    private void setBatteryModeFromPlayerPrefs()
    {
        if (BatterySlider == null) return;

        int batterymode = BFPlayerPrefs.GetInt("batterymode", 1);

        batterymode = BFPlayerPrefs.GetInt("batterymode", 0);

        BatterySlider.value = batterymode;

        if (batterymode == 0)
        {
            BatteryModeText.text = Lang.Instance.GetText("00_LOW");
            Evdarel.CameraManagement.CameraManager.Instance.DisablePostProcessing();
        }
        else if (batterymode == 2)
        {
            BatteryModeText.text = Lang.Instance.GetText("00_HIGH");
            Evdarel.CameraManagement.CameraManager.Instance.EnableAmbientOcclusion();
        }
        else
        {
            BatteryModeText.text = Lang.Instance.GetText("00_MEDIUM");
            Evdarel.CameraManagement.CameraManager.Instance.ResetPostProcessing();
        }
    }

    private void setInputModeFromPlayerPrefs()
    {
        int inputmode = BFPlayerPrefs.GetInt("inputmode", (int)UICanvas.InputModeEnum.DEFAULT);

        // Any stored value that matches no case falls through the default label to
        // SetDefaultInput.
        switch (inputmode)
        {
            case (int)UICanvas.InputModeEnum.DEFAULT:
            default:
                SetDefaultInput();
                break;
            case (int)UICanvas.InputModeEnum.RIGHT_HAND:
                SetRightHandInput();
                break;
            case (int)UICanvas.InputModeEnum.LEFT_HAND:
                SetLeftHandInput();
                break;
        }
    }

    private void setVolumesFromPlayerPrefs()
    {
        // Does nothing unless all three sliders are assigned. The stored defaults are 1, 1 and
        // 0.75.
        if (SFXSlider == null || MusicSlider == null || VoiceSlider == null) return;

        float sfxvol = BFPlayerPrefs.GetFloat("sfxvol", 1f);
        SFXSlider.value = sfxvol;

        float musicvol = BFPlayerPrefs.GetFloat("musicvol", 1f);
        MusicSlider.value = musicvol;

        float voicevol = BFPlayerPrefs.GetFloat("voicevol", 0.75f);
        VoiceSlider.value = voicevol;
    }

    /// <summary>
    /// Clears Unity's PlayerPrefs store directly instead of going through BFPlayerPrefs.
    /// </summary>
    public void ClearAllPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    
    
    // http://answers.unity.com/answers/1333617/view.html
    float linearToDb(float l)
    {
        // Callers pass the slider value times 100. At 100 this gives 20*2 - 40 = 0 dB, at 10 it
        // gives -20 dB, and at 1 it gives -40 dB.
        float db = Mathf.Log10(l) * 20f - 40f;

        // A slider value of 0.001 or less is forced to -90 dB, which also covers Log10(0) being
        // negative infinity.
        if (l <= 0.1f)
        {
            return -90f;
        }
        
        return db;
    }
    
    float dbToLinear(float db)
    {
        // The inverse of 20*log10 without the -40 offset used in linearToDb.
        return Mathf.Pow(10, db / 20);
    }

    /// <summary>
    /// The raw 0..1 value is stored, while the mixer gets decibels. At 0.5, linearToDb(50) is about
    /// 20*1.699 - 40 = -6 dB, and the label shows "50%".
    /// </summary>
    public void SetMusicVolume()
    {
        BFPlayerPrefs.SetFloat("musicvol", MusicSlider.value);
        MusicManager.Instance.Mixer.SetFloat("VolumeMusic", linearToDb(MusicSlider.value * 100f));
        MusicPercent.text = Mathf.RoundToInt(MusicSlider.value * 100) + "%";

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Follows the same steps as SetMusicVolume, using the "sfxvol" key and the "VolumeSFX" mixer
    /// parameter.
    /// </summary>
    public void SetSFXVolume()
    {
        BFPlayerPrefs.SetFloat("sfxvol", SFXSlider.value);
        MusicManager.Instance.Mixer.SetFloat("VolumeSFX", linearToDb(SFXSlider.value * 100f));
        SFXPercent.text = Mathf.RoundToInt(SFXSlider.value * 100) + "%";

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Follows the same steps as SetMusicVolume, using the "voicevol" key and the "VolumeVoice"
    /// mixer parameter.
    /// </summary>
    public void SetVoiceVolume()
    {
        BFPlayerPrefs.SetFloat("voicevol", VoiceSlider.value);
        MusicManager.Instance.Mixer.SetFloat("VolumeVoice", linearToDb(VoiceSlider.value * 100f));
        VoicePercent.text = Mathf.RoundToInt(VoiceSlider.value * 100) + "%";

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    public void SetBatteryMode()
    {
        // The cast truncates. A value outside 0..2 is still stored but changes neither the label
        // nor post-processing.
        int batterymode = (int) BatterySlider.value;
        BFPlayerPrefs.SetInt("batterymode", batterymode);

        switch (batterymode)
        {
            case 0:
                BatteryModeText.text = Lang.Instance.GetText("00_LOW");
                Evdarel.CameraManagement.CameraManager.Instance.DisablePostProcessing();
                break;
            case 1:
                BatteryModeText.text = Lang.Instance.GetText("00_MEDIUM");
                Evdarel.CameraManagement.CameraManager.Instance.ResetPostProcessing();
                break;
            case 2:
                BatteryModeText.text = Lang.Instance.GetText("00_HIGH");
                Evdarel.CameraManagement.CameraManager.Instance.EnableAmbientOcclusion();
                break;
        }

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Returns if DefaultInput is unassigned; the other two buttons are not checked. ColorBlock is
    /// a struct, so each assignment copies it, and one block serves all three buttons.
    /// </summary>
    public void SetDefaultInput()
    {
        if (DefaultInput == null)
        {
            return;
        }

        int inputmode = (int)UICanvas.InputModeEnum.DEFAULT;

        var colors = LeftHandMode.colors;
        colors.normalColor = Color.gray;
        LeftHandMode.colors = colors;
        RightHandMode.colors = colors;

        colors.normalColor = Color.white;
        DefaultInput.colors = colors;

        BFPlayerPrefs.SetInt("inputmode", inputmode);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Same steps as SetDefaultInput, but RightHandMode is the white button and the right-hand mode
    /// is stored.
    /// </summary>
    public void SetRightHandInput()
    {
        if (DefaultInput == null)
        {
            return;
        }

        int inputmode = (int)UICanvas.InputModeEnum.RIGHT_HAND;

        var colors = LeftHandMode.colors;
        colors.normalColor = Color.gray;
        LeftHandMode.colors = colors;
        DefaultInput.colors = colors;

        colors.normalColor = Color.white;
        RightHandMode.colors = colors;

        BFPlayerPrefs.SetInt("inputmode", inputmode);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Same steps as SetDefaultInput, but LeftHandMode is the white button and the left-hand mode
    /// is stored.
    /// </summary>
    public void SetLeftHandInput()
    {
        if (DefaultInput == null)
        {
            return;
        }

        int inputmode = (int)UICanvas.InputModeEnum.LEFT_HAND;

        var colors = LeftHandMode.colors;
        colors.normalColor = Color.gray;
        DefaultInput.colors = colors;
        RightHandMode.colors = colors;

        colors.normalColor = Color.white;
        LeftHandMode.colors = colors;

        BFPlayerPrefs.SetInt("inputmode", inputmode);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }


    /// <summary>
    /// Reads the toggle after it has changed, plays the confirm or abort sound to match, and stores
    /// 1 or 0.
    /// </summary>
    public void ToggleDevMode()
    {
        int devmode = 0;

        if (DevModeToggle.isOn)
        {
            devmode = 1;
            ConfirmSFX();
        }
        else
        {
            AbortSFX();
        }

        BFPlayerPrefs.SetInt("devmode", devmode);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Same pattern as ToggleDevMode, stored under "pinchtozoom".
    /// </summary>
    public void TogglePinchZoom()
    {
        int pinchtozoom = 0;

        if (PinchToZoomToggle.isOn)
        {
            pinchtozoom = 1;
            ConfirmSFX();
        }
        else
        {
            AbortSFX();
        }

        BFPlayerPrefs.SetInt("pinchtozoom", pinchtozoom);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    /// <summary>
    /// Same pattern as ToggleDevMode, stored under "nodeviz".
    /// </summary>
    public void ToggleNodeViz()
    {
        int nodeviz = 0;

        if (NodeVizToggle.isOn)
        {
            nodeviz = 1;
            ConfirmSFX();
        }
        else
        {
            AbortSFX();
        }

        BFPlayerPrefs.SetInt("nodeviz", nodeviz);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    public void TogglePlayerGuidance()
    {
    }

    /// <summary>
    /// Same pattern as ToggleDevMode, stored under "multimove".
    /// </summary>
    public void ToggleMultiMove()
    {
        int multimove = 0;

        if (MultiMoveToggle.isOn)
        {
            multimove = 1;
            ConfirmSFX();
        }
        else
        {
            AbortSFX();
        }

        BFPlayerPrefs.SetInt("multimove", multimove);

        if (OnSettingsChanged != null)
        {
            OnSettingsChanged.Invoke();
        }
    }

    // ABILITY
    public void SelectAbility(AbilityModel ab)
    {
        // The player's SelectAbility reports whether the ability can be applied. If it can, the
        // game screen returns at once; if not, its container flashes red first.
        bool isAppliable = GameView.Instance.Player.SelectAbility(ab);

        if (isAppliable)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN);
        }
        else
        {
            // flash abilityIcon
            ErrorFlashAbility(ab);

            // switch states to update Ability UI with Flash
            GameView.Instance.SetGameState(gameObject.name, GameController.State.GAME_SCREEN, 0.5f);
        }
    }

    private Image getIconContainerByModel(AbilityModel am)
    {
        // List.Find returns null when no container matches, and then the method returns null.
        AbilityProgressChecker ability = AllAbilityContainers.Find((ab) => ab.AbilityToCheck == am);

        if (ability != null)
        {
            return ability.GetComponent<Image>();
        }

        return null;
    }

    /// <summary>
    /// A running flash is stopped and its image restored to its saved colour before the new flash
    /// starts. Otherwise that image could stay red.
    /// </summary>
    private void ErrorFlashAbility(AbilityModel ab)
    {
        if (errorFlash != null)
        {
            StopCoroutine(errorFlash);
            if (currentFlash != null)
            {
                currentFlash.color = originalContainerCol;
            }
        }


        // 8 cycles of 0.05 s red and 0.05 s original colour, which is 0.8 s in total.
        errorFlash = ErrorFlashAbilityRoutine(ab, 8, 0.05f);
        StartCoroutine(errorFlash);
    }

    IEnumerator ErrorFlashAbilityRoutine(AbilityModel ab, int flashes, float flashDuration)
    {
        Image abilityImage = getIconContainerByModel(ab);
        // Recorded before the null check, so an interrupted flash can restore this image.
        currentFlash = abilityImage;
        if (abilityImage == null)
        {
            errorFlash = null;
            yield break;
        }

        originalContainerCol = abilityImage.color;
        Color flashCol = Color.red;

        for (int i = 0; i < flashes; i++)
        {
            abilityImage.color = flashCol;
            yield return new WaitForSeconds(flashDuration);
            abilityImage.color = originalContainerCol;
            yield return new WaitForSeconds(flashDuration);
        }

        abilityImage.color = originalContainerCol;
        errorFlash = null;
    }

    public void SaveLevelStats()
    {
        LevelStatisticsManager.Instance.SaveToProgress();
    }

    public void ToggleGuidance()
    {
        // FindObjectOfType returns null if the scene has no PlayerGuidance, so these guidance
        // handlers need one present.
        PlayerGuidance guidance = FindObjectOfType<PlayerGuidance>();

        if (guidance.Initiated)
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.PLAYERGUIDANCE_MODAL_DEACTIVATE);
        }
        else
        {
            GameView.Instance.SetGameState(gameObject.name, GameController.State.PLAYERGUIDANCE_MODAL);
        }
    }

    public void SetUpGuidance()
    {
        PlayerGuidance guidance = FindObjectOfType<PlayerGuidance>();
        guidance.SetUpGuidance();
    }

    public void TearDownGuidance()
    {
        PlayerGuidance guidance = FindObjectOfType<PlayerGuidance>();
        guidance.TearDownGuidance();
        guidance.ResetTime();
    }

    public void ResetGuidanceTime()
    {
        PlayerGuidance guidance = FindObjectOfType<PlayerGuidance>();
        guidance.ResetTime();
    }

    public void UnlockAllEverything()
    {
        PlayerProgress.UnlockEverything();
    }

    public void UnlockAllAbilities()
    {
        // FindObjectsOfTypeAll also returns loaded assets, not only scene objects. Each
        // AbilityModel found is passed to CollectAbility with false.
        var objects = Resources.FindObjectsOfTypeAll(typeof(AbilityModel)) as AbilityModel[];
        
        foreach (var item in objects)
        {
            GameView.Instance.CollectAbility(item, false);
        }
    }

    public void ToggleFreeFlyMode()
    {
        // Flips the debug manager's cheat flag each call.
        DebugManager.Instance.CheatActivated = !DebugManager.Instance.CheatActivated;
    }
}
