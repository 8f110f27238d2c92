/*
 * Keeps a per-save-slot record of conversations, collected items, secrets and tutorial hints,
 * grouped by level build index, and shows it in log panels. Awake loads the binary file for
 * PlayerProgress.CurrentSlot into the static Log, subscribes to game events and gathers the
 * AbilityModel and SecretTextModel assets for name lookups. Each event handler finds the level's
 * LogData, appends a new entry, adds one UI element and rewrites the file. Start, each scene load
 * and each language change clear the four panels and rebuild them from the active scene's stored
 * data, except at build index 0 or 8.
 */
using Evdarel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Helpers;

/// <summary>
/// Log-Aggregation.
/// </summary>
public class LogController : MonoBehaviour
{
    //UI
    [Header("UI References")]
    public RectTransform ConversationHolder;
    public RectTransform SecretsHolder;
    public RectTransform ItemsHolder;
    public RectTransform ItemInfoPanel;
    public RectTransform HintsInfoPanel;

    //Prefabs
    [Header("Log Prefabs")]
    public GameObject ConversationPrefab;
    public GameObject ItemPrefab;
    public GameObject SecretTextPrefab;
    public StoryController StoryController;

    //Logic
    [SerializeField]
    public static Logs Log;
    private const string logFileName = "Log_";
    private List<AbilityModel> allAbilities;
    private List<SecretTextModel> allSecrets;
    /// <summary>
    /// Set by onSecret and read by UpdateSecretLog, which shows only this secret.
    /// </summary>
    private SecretTextModel currentSecret;

    public static void DeleteLogData()
    {
        // Overwrites the file for the current slot with an empty Logs, whose constructor fills Data
        // with per-level entries, as loadLog does.
        Log = new Logs();
        saveLog(Log);
    }

    void Awake()
    {
        loadLog();

        GameView.OnAbilityCollect += onItem;
        PlayerView.OnSecretCollect += onSecret;
        StoryController.OnNewStory += onConversation;
        AnimationEventRelais.OnLogStory += onConversation;
        SceneManager.sceneLoaded += onLevelLoaded;
        SecretDropZone.OnSecretUpdate += onSecretUpdate;
        TutorialHintNodeEffect.OnHint += onTutorialHint;

        //get all abilities from game to pool in log
        AbilityModel[] allab = (AbilityModel[])Resources.FindObjectsOfTypeAll(typeof(AbilityModel));
        allAbilities = allab.ToList();

        SecretTextModel[] allTs = (SecretTextModel[])Resources.FindObjectsOfTypeAll(typeof(SecretTextModel));
        allSecrets = allTs.ToList();

        Lang.OnLanguageUpdate += onLangUpdate;
    }

    void Start()
    {
        int currentScene = SceneManager.GetActiveScene().buildIndex;
        // Rebuilds only for build indices above 0 other than 8. The same check guards
        // onLevelLoaded and onLangUpdate.
        if (currentScene > 0 && currentScene != 8)
        {
            clearEverything();
            populateLog();
        }
    }

    void onLevelLoaded(Scene s, LoadSceneMode loadMode)
    {
        int currentScene = SceneManager.GetActiveScene().buildIndex;
        if (currentScene > 0 && currentScene != 8)
        {
            clearEverything();
            populateLog();
        }
    }

    void OnDestroy()
    {
        GameView.OnAbilityCollect -= onItem;
        PlayerView.OnSecretCollect -= onSecret;
        StoryController.OnNewStory -= onConversation;
        AnimationEventRelais.OnLogStory -= onConversation;
        SceneManager.sceneLoaded -= onLevelLoaded;
        SecretDropZone.OnSecretUpdate -= onSecretUpdate;
        Lang.OnLanguageUpdate -= onLangUpdate;
        TutorialHintNodeEffect.OnHint -= onTutorialHint;
    }

    void onLangUpdate()
    {
        int currentScene = SceneManager.GetActiveScene().buildIndex;
        if (currentScene > 0 && currentScene != 8)
        {
            // Entries store text keys and are translated when spawned, so rebuilding is what
            // switches the panels to the new language.
            clearEverything();
            populateLog();
        }
    }

    void onConversation(StoryView sv)
    {
        addConversation(sv);
    }

    void onSecret(SecretTextModel stm)
    {
        // Must be set before addSecrets, because its UpdateSecretLog call redraws from
        // currentSecret.
        currentSecret = stm;
        addSecrets(stm);
    }

    void onItem(AbilityModel am, bool show)
    {
        // Files the item under the level that lists this ability, not under the active scene. If
        // no level lists it, Find returns null and reading UnityScene throws.
        int lvlIndex = LevelManager.Levels.Find(l => l.AbilitiesInThisLevel.Contains(am)).UnityScene.BuildIndex;
        addItem(am, lvlIndex);
    }

    void onTutorialHint(TutorialPack tp)
    {
        addTutorialHint(tp);
    }

    void addTutorialHint(TutorialPack tp)
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }       
        
        // Only the first hint of the pack is logged.
        HintData hd = new HintData
        {
            Message = tp.Pack.First().HintText
        };

        // An entry is added and displayed only when Contains finds no equal one. The file is saved
        // either way.
        if (!log.Hints.Contains(hd))
        {
            log.Hints.Add(hd);
            AddSingleHint(hd);
        }

        saveLog(Log);
    }

    void addConversation(StoryView sv)
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }

        ConversationData c = new ConversationData();
        // The story view's uppercased name is the text key for both the message and its portrait.
        c.Character = Lang.Instance.GetCharacterImage(sv.name.ToUpperInvariant());
        c.Message = sv.name.ToUpperInvariant();

        if (!log.Conversations.Contains(c))
        {
            log.Conversations.Add(c);
            AddSingleConversation(sv);
        }

        saveLog(Log);
    }

    void addSecrets(SecretTextModel stm)
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }

        SecretData sd = new SecretData();
        sd.SecretTitle = stm.SecretTitle;
        sd.SecretText = stm.SecretText;
        sd.SecretWords = stm.SecretWords;

        // Takes the level whose first secret is this model; a level with no secrets is passed over.
        LevelModel lm = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == stm);

        if (!log.SecretTexts.Contains(sd))
        {
            log.SecretTexts.Add(sd); 
            // The secrets panel is redrawn to show just currentSecret instead of appending.
            UpdateSecretLog(lm);
        }

        saveLog(Log);
    }

    void addItem(AbilityModel am, int lvlIndex)
    {
        // Uses the level resolved in onItem, which may differ from the active scene.
        LogData log = getLogData(lvlIndex);
        if (log == null)
        {
            return;
        }

        ItemData i = new ItemData();
        i.ItemName = am.AbilityName;
        i.ItemType = am.MyAbility;
        i.ItemDescription = am.AbilityName;

        if (!log.Items.Contains(i))
        {
            log.Items.Add(i);
            AddSingleItem(am);
        }

        saveLog(Log);
    }

    LogData getCurrentLogData()
    {
        int levelIndex = SceneManager.GetActiveScene().buildIndex;
        // Matches the active scene's build index. A new file only has entries 0 to 6, so higher
        // indices get null and nothing is logged or shown.
        LogData log = Log.Data.Find(d => d.LevelIndex == levelIndex);

        if (log != null)
        {
            return log;
        }

        Debug.Log("No Log-Data found");
        return null;
    }

    LogData getLogData(int lvlIndex)
    {
        LogData log = Log.Data.Find(d => d.LevelIndex == lvlIndex);
        if (log != null)
        {
            return log;
        }

        Debug.LogWarning("No Log-Data found");
        return null;
    }

    /* Log-UI */
    void populateLog()
    {
        clearEverything();

        populateConversations();
        populateItems();
        populateSecrets();
        populateHints();
    }

    void clearEverything()
    {
        clearConversations();
        clearItems();
        clearSecrets();
        clearHints();
    }

    void populateConversations()
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }

        foreach (ConversationData cd in log.Conversations)
        {
            GameObject item = Instantiate(ConversationPrefab, ConversationPrefab.transform.position, ConversationPrefab.transform.rotation);
            item.GetComponent<Text>().text = Lang.Instance.GetText(cd.Message);

            // The portrait is looked up again from the current language's Char map rather than
            // from the stored Character.
            StoryView.CharacterImageEnum cie = Lang.Instance.GetCharacterImage(cd.Message);

            // The prefab needs a Text on its root and a portrait Image three levels down under the
            // first child.
            item.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = StoryController.GetCharacterImage(cie);

            item.transform.SetParent(ConversationHolder.transform);
            item.transform.localScale = Vector3.one;
        }
    }

    void populateItems()
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }

        foreach (ItemData cd in log.Items)
        {
            // Keycards are recorded in the log but never shown in the items panel.
            if (cd.ItemType == AbilityModel.AbilityTypeEnum.KEYCARD)
            {
                continue;
            }

            // Matched by name against the abilities gathered in Awake.
            AbilityModel am = allAbilities.Find(a => a.AbilityName == cd.ItemName);
            AddSingleItem(am);
        }
    }

    void populateSecrets()
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }

        foreach (SecretData cd in log.SecretTexts)
        {
            SecretTextModel stm = allSecrets.Find(s => s.SecretTitle == cd.SecretTitle); 
           
            AddSingleSecret(stm);
        }
    }

    /// <summary>
    /// Same as populateSecrets, but for a given level index and spawning under the given holder.
    /// </summary>
    public void PopulateSecret(int levelIndex, Transform holder)
    {
        LogData log = getLogData(levelIndex);
        if (log == null)
        {
            return;
        }

        foreach (SecretData cd in log.SecretTexts)
        {
            SecretTextModel stm = allSecrets.Find(s => s.SecretTitle == cd.SecretTitle);

            AddSingleSecret(stm, holder);
        }
    }

    void populateHints()
    {
        LogData log = getCurrentLogData();
        if (log == null)
        {
            return;
        }

        foreach (HintData hd in log.Hints)
        {
            AddSingleHint(hd);
        }
    }

    public void AddSingleConversation(StoryView am)
    {
        GameObject item = Instantiate(ConversationPrefab, ConversationPrefab.transform.position, ConversationPrefab.transform.rotation);
        item.GetComponent<Text>().text = Lang.Instance.GetText(am.name.ToUpperInvariant());

        item.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = StoryController.GetCharacterImage(am.StoryImageType);


        item.transform.SetParent(ConversationHolder.transform);
        item.transform.localScale = Vector3.one;
    }

    public void AddSingleHint(HintData tp)
    {
        GameObject item = Instantiate(ConversationPrefab, ConversationPrefab.transform.position, ConversationPrefab.transform.rotation);
        item.GetComponent<Text>().text = Lang.Instance.GetText(tp.Message);

        // Hints reuse the conversation prefab with the portrait cleared.
        item.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = null;

        item.transform.SetParent(HintsInfoPanel.transform);
        item.transform.localScale = Vector3.one;
    }

    public void AddSingleItem(AbilityModel am)
    {
        GameObject item = Instantiate(ItemPrefab, ItemPrefab.transform.position, ItemPrefab.transform.rotation);
        item.transform.SetParent(ItemsHolder.transform);
        Image itemImage = item.transform.GetChild(0).GetComponent<Image>();
        itemImage.sprite = am.AbilityIcon;
        itemImage.color = am.AbilityColor;
        item.transform.GetChild(1).GetComponent<Text>().text = Lang.Instance.GetText(am.AbilityName);
        item.transform.localScale = Vector3.one;

        item.GetComponent<Button>().onClick.AddListener(delegate { DisplayAbilityInfo(am); });
    }

    public void AddSingleSecret(SecretTextModel stm, Transform holder = null)
    {
        // Falls back to SecretsHolder when no holder is given.
        Transform h = holder == null ? SecretsHolder.transform : holder;

        GameObject item = Instantiate(SecretTextPrefab, SecretTextPrefab.transform.position, SecretTextPrefab.transform.rotation);
        item.GetComponent<Text>().text = Lang.Instance.GetText(stm.SecretText);

        //make colored
        string coloredText = Lang.Instance.GetText(stm.SecretText);
        string title = Lang.Instance.GetText(stm.SecretTitle);
        // The level is the one whose first secret is stm. Its build index keys the solved-word
        // check.
        int levelIndex = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == stm).UnityScene.BuildIndex;

        // Each secret word is localized and every occurrence in the text is replaced. For "open
        // the door" with "door" unsolved, the result is "open the
        // <color=cyan>_____________</color>"; once solved, "door" stays but is tinted cyan.
        for (int i = 0; i < stm.SecretWords.Length; i++)
        {
            string currentWord = Lang.Instance.GetText(stm.SecretWords[i]);

            // The word's position i in SecretWords is the index passed to the solved check.
            if (!LevelStatisticsManager.Instance.IsSecretSolved(i, levelIndex))
            {
                coloredText = coloredText.Replace(currentWord, "<color=cyan>_____________</color>");
            }
            else
            {
                coloredText = coloredText.Replace(currentWord, "<color=cyan>" + currentWord + "</color>");
            }
        }

        item.GetComponent<Text>().text = coloredText;
        item.transform.GetChild(0).gameObject.GetComponent<Text>().text = title;
        item.transform.SetParent(h.transform);
        item.transform.localScale = Vector3.one;

        item.GetComponent<Button>().onClick.AddListener(delegate { ShowSecretsScreen(); });
    }

    void onSecretUpdate(LevelModel lm)
    {
        UpdateSecretLog(lm);
    }

    public void UpdateSecretLog(LevelModel lm)
    {
        //replace the shown secrets with the current one
        if (currentSecret != null)
        {
            clearSecrets();
            AddSingleSecret(currentSecret);
        }
    }

    void clearConversations()
    {
        // Destroy is deferred until the frame ends, so the index loop still visits every child.
        for (int i = 0; i < ConversationHolder.childCount; i++)
        {
            Destroy(ConversationHolder.GetChild(i).gameObject);
        }
    }

    void clearSecrets()
    {
        for (int i = 0; i < SecretsHolder.childCount; i++)
        {
            Destroy(SecretsHolder.GetChild(i).gameObject);
        }
    }

    void clearItems()
    {
        for (int i = 0; i < ItemsHolder.childCount; i++)
        {
            Destroy(ItemsHolder.GetChild(i).gameObject);
        }
    }        
    
    void clearHints()
    {
        for (int i = 0; i < HintsInfoPanel.childCount; i++)
        {
            Destroy(HintsInfoPanel.GetChild(i).gameObject);
        }
    }

    public void DisplayAbilityInfo(AbilityModel am)
    {
        ItemInfoPanel.GetComponent<Text>().text = Lang.Instance.GetText(am.Description);
    }


    public static void loadLog()
    {
        // Each save slot reads its own file, persistentDataPath/Log_<slot>.bin.
        string logPath = Application.persistentDataPath + "/" + logFileName + PlayerProgress.CurrentSlot + ".bin";
        if (File.Exists(logPath))
        {
            // A file that does not deserialize to Logs leaves Log null, because of the as cast.
            Log = BinaryFileHelper.ReadFromFile(logPath) as Logs;
        }
        else
        {
            Log = new Logs();

            Log.Data = new List<LogData>();

            // A fresh log gets LogData for indices 0 through 6 and is written straight away.
            for (int i = 0; i < 7; i++)
            {
                Log.Data.Add(new LogData(i));
            }

            BinaryFileHelper.WriteToFile(logPath, Log);
        }
    }

    public static void saveLog(Logs log)
    {
        // Rewrites the whole file on every call, using the same path scheme as loadLog.
        string logPath = Application.persistentDataPath + "/" + logFileName + PlayerProgress.CurrentSlot + ".bin";
        BinaryFileHelper.WriteToFile(logPath, log);
    }

    public void ShowSecretsScreen()
    {
        GameView.Instance.SetGameState(this.gameObject.name, GameController.State.SECRET_SCREEN);
    }    
    
    public void ShowSecretsScreen(int levelIndex)
    {
        GameView.Instance.SetGameState(this.gameObject.name, GameController.State.SECRET_SCREEN);
    }
}
