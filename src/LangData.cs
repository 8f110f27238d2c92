/*
 * Holds one language's parsed CSV rows. Lang is the SystemLanguage name used to find it, Dic maps
 * text keys to translations, and Char maps the same keys to a character portrait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evdarel;
using CharacterImageEnum = Evdarel.StoryView.CharacterImageEnum;

/* Class for saving a language to dictionary */
[Serializable]
public class LangData
{
    public string Lang;
    public Dictionary<string, string> Dic;
    public Dictionary<string, CharacterImageEnum> Char;

    public LangData(string key)
    {
        Lang = key;
        Dic = new Dictionary<string, string>();
        Char = new Dictionary<string, CharacterImageEnum>();
    }
}
