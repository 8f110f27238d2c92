/*
 * Loads a localization CSV into one LangData per entry of Languages and serves translated text and
 * character portraits for the selected language. Awake sets the singleton and parses the grid,
 * taking the CSV from the inspector or else from the Localization resource. It then restores the
 * language index from the LangSettings preference, or picks one from the system language. Every
 * language change saves the index and raises the static OnLanguageUpdate, which tells listeners to
 * fetch their strings again. Lookups return the key itself when the language or the entry is
 * missing.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Evdarel;
using CharacterImageEnum = Evdarel.StoryView.CharacterImageEnum;

/* Class for handling multiple language translations */
public class Lang : MonoBehaviour
{
    /// <summary>
    /// Only the first Lang to wake is stored here. A later one still parses its own CSV but cannot
    /// be reached through Instance.
    /// </summary>
    public static Lang Instance;
    public TextAsset CSV;
    public SystemLanguage[] Languages;

    /// <summary>
    /// Index into Languages, not a SystemLanguage value. The same index is what is stored under
    /// LangSettings.
    /// </summary>
    int currentLanguageIndex;
    List<LangData> Data;
    string[,] csvGrid;

    public static Action OnLanguageUpdate;

    public SystemLanguage CurrentLanguage
    {
        get { return Languages[currentLanguageIndex]; }
    }

    public int CurrentLanguageIndex
    {
        get { return currentLanguageIndex; }
    }

    public List<LangData> PubData
    {
        get { return Data; }
    }

    void Ini()
    {
        List<SystemLanguage> langs = new List<SystemLanguage>()
        {
            SystemLanguage.English,
        };
    }

    void Awake()
    {
        //singleton
        if (Instance == null)
        { Instance = this; }

        Initalize();

        // Set From Previous Session
        if (PlayerPrefs.HasKey("LangSettings"))
        {
            // The saved index is used as is, so it only stays meaningful while Languages keeps the
            // same order.
            currentLanguageIndex = PlayerPrefs.GetInt("LangSettings", 1);
        }
        else
        {
            SetDefaultSystemLanguage();
        }
    }

    public void Initalize()
    {
        // init data
        Data = new List<LangData>();

        // get csv file with loaded resources
        if (CSV == null)
        {
            CSV = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
        }

        // convert text to grid
        csvGrid = CSVReader.SplitCsvGrid(CSV.text);
        // Needs csvGrid set first, because preloadLanguages reads it for every entry in Languages.
        preloadLanguages();
    }

    void Start()
    {
        UpdateLang();
    }

    public void SetDefaultSystemLanguage()
    {
        if (Languages.Contains(Application.systemLanguage))
        {
            currentLanguageIndex = Languages.ToList().FindIndex(l => l.Equals(Application.systemLanguage));
            PlayerPrefs.SetInt("LangSettings", currentLanguageIndex);
            UpdateLang();
        }
        else
        {
            // Fallback when the system language is not listed: index 1, so Languages needs at
            // least two entries for this branch.
            currentLanguageIndex = 1;
            PlayerPrefs.SetInt("LangSettings", currentLanguageIndex);
            UpdateLang();
        }
    }

    public void NextLanguage()
    {

        // Wraps around: with three languages, index 2 becomes 3 and resets to 0.
        currentLanguageIndex++;
        if (currentLanguageIndex >= Languages.Length)
        {
            currentLanguageIndex = 0;
        }

        //Set preference
        PlayerPrefs.SetInt("LangSettings", currentLanguageIndex);

        // update lang
        UpdateLang();
    }

    public void PreviousLanguage()
    {
        currentLanguageIndex--;
        // With three languages, index 0 becomes -1 and wraps to 2.
        if (currentLanguageIndex < 0)
        {
            currentLanguageIndex = Languages.Length - 1;
        }

        //Set preference
        PlayerPrefs.SetInt("LangSettings", currentLanguageIndex);

        // update lang
        UpdateLang();
    }

    public void UpdateLang()
    {
        if (OnLanguageUpdate != null)
        {
            OnLanguageUpdate();
        }
    }

    public List<string> GetTexts(List<string> textKeys)
    {
        List<string> results = new List<string>();

        foreach (string key in textKeys)
        {
            results.Add(GetText(key));
        }

        return results;
    }

    public string GetText(string textKey)
    {
        return GetText(Languages[currentLanguageIndex], textKey);
    }

    /// <summary>
    /// Get text from langID
    /// </summary>
    public string GetText(SystemLanguage langKey, string textKey)
    {
        // Starts as the key, so a missing language or missing entry returns the key text
        // unchanged.
        string result = textKey;
        string reserveResult = result;

        // find our language
        LangData langData = Data.Find(l => l.Lang.Equals(langKey.ToString()));

        // cant be found
        if (langData == null) return result;

        // try get from dic
        if (langData.Dic.ContainsKey(textKey))
        {
            langData.Dic.TryGetValue(textKey, out result);
        }

        // parseLanguage skips empty cells, so a translation that is found is not empty. Otherwise
        // the value in reserveResult, still the key, is returned and the empty case is logged.
        if (result != string.Empty)
        {
            reserveResult = result;
        }
        else
        {
            Debug.Log("Result is empty.");
        }

        return reserveResult;
    }

    public CharacterImageEnum GetCharacterImage(string textKey)
    {
        return GetCharacterImage(Languages[currentLanguageIndex], textKey);
    }

    public CharacterImageEnum GetCharacterImage(SystemLanguage langKey, string textKey)
    {
        // NONE is returned when the language or the key is missing.
        CharacterImageEnum result = CharacterImageEnum.NONE;

        // find our language
        LangData langData = Data.Find(l => l.Lang.Equals(langKey.ToString()));

        // cant be found
        if (langData == null) return result;

        // try get from dic
        if (langData.Char.ContainsKey(textKey))
        {
            langData.Char.TryGetValue(textKey, out result);
        }

        return result;
    }

    /// <summary>
    /// preload all languages from CSV to data[]
    /// </summary>
    void preloadLanguages()
    {
        // process each lang
        foreach (SystemLanguage lang in Languages)
        {
            Data.Add(parseLanguage(lang, csvGrid));
        }
    }

    /// <summary>
    /// Maps the CSV character column to a portrait. Any unrecognised name, including an empty cell,
    /// yields MENTOR, the same as "Mentor".
    /// </summary>
    CharacterImageEnum getChar(string charName)
    {
        switch (charName)
        {
            case "Alice":
                return CharacterImageEnum.PLAYER;
            case "Company":
                return CharacterImageEnum.COMPANY;
            case "Mentor":
                return CharacterImageEnum.MENTOR;
            default:
                return CharacterImageEnum.MENTOR;
        }
    }

    /// <summary>
    /// grid is indexed [column, row]. Row 0 holds headers, column 0 the text key and column 1 the
    /// character name, and the language column is found by its header.
    /// </summary>
    LangData parseLanguage(SystemLanguage langKey, string[,] grid)
    {
        // set langID
        LangData langData = new LangData(langKey.ToString());

        // find level key
        int langKeyInt = getLangKeyInt(langKey, grid);

        // return empty if exception
        if (langKeyInt == -1)
        {
            Debug.LogError("No language with key: " + langKey + " found.");
            return langData;
        }

        // loop each text key
        for (int y = 1; y < grid.GetLength(1); y++)
        {
            // skip if text cell is empty.
            if (grid[langKeyInt, y] == string.Empty)
            {
                continue;
            }

            // When a key appears in several rows, the first non-empty row wins and later ones are
            // ignored.
            if (!langData.Dic.ContainsKey(grid[0, y]))
            {
                langData.Dic.Add(grid[0, y], grid[langKeyInt, y]);
            }

            // The portrait is stored per language and only for rows with text in that language, so
            // GetCharacterImage returns NONE for untranslated keys.
            if (!langData.Char.ContainsKey(grid[0, y]))
            {
                langData.Char.Add(grid[0, y], getChar(grid[1, y]));
            }
            
        }

        return langData;
    }

    /// <summary>
    /// Get the column index of the language in the csv grid
    /// </summary>
    int getLangKeyInt(SystemLanguage langKey, string[,] grid)
    {
        // Scans header cells across columns (the first index). A header must equal the enum name,
        // e.g. SystemLanguage.English gives "English".
        for (int y = 0; y < grid.GetLength(0); y++)
        {
            if (grid[y, 0].Equals(langKey.ToString()))
            {
                return y;
            }
        }
        return -1;
    }
}
