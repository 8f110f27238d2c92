/*
 * Category-tagged logging built on Unity's Debug. The static constructor registers one LogType for
 * each enum value, each with a label, a rich-text color and an on/off switch. Log, LogWarning and
 * LogError look up the entry, return silently if it is switched off, and otherwise prefix the
 * message with the label.
 */
using System.Collections.Generic;

namespace Evdarel {

public static class Dev
{
    public enum LogTypeEnum
    {
        DEFAULT = 0,
        UI = 1,
        ACTOR = 2,
        LOCALZATION = 3,
    }

    private static List<LogType> _types;

    static Dev()
    {
        _types = new List<LogType>();
        _types.Add(new LogType("Default", LogTypeEnum.DEFAULT, "DEFAULT", true));
        _types.Add(new LogType("UI", LogTypeEnum.UI, "#FFFF00", true));
        _types.Add(new LogType("Actor", LogTypeEnum.ACTOR, "#00FFFF", true));
        _types.Add(new LogType("Localization", LogTypeEnum.LOCALZATION, "#ff8300", true));
    }

    private static string format(LogType type, string s)
    {
        // DEFAULT marks a label with no color. The UI category turns "hi" into
        // "<color=#FFFF00>UI:</color>" plus a tab and "hi"; the Default category gives "Default:"
        // plus a tab and "hi".
        if (type.HexColor != "DEFAULT")
        {
            return string.Format("<color={0}>{1}:</color>\t{2}", type.HexColor, type.Label, s);
        }
        return string.Format("{0}:\t{1}", type.Label, s);
    }

    public static void Log(LogTypeEnum _logType, string s)
    {
        // Find returns null for a value that was never registered, so every enum value needs an
        // entry in the static constructor.
        var type = _types.Find(l => l.DevLogType == _logType);
        if (!type.Activated) return;
        UnityEngine.Debug.Log(format(type, s));
    }

    public static void LogWarning(LogTypeEnum _logType, string s)
    {
        var type = _types.Find(l => l.DevLogType == _logType);
        if (!type.Activated) return;
        UnityEngine.Debug.LogWarning(format(type, s));
    }

    public static void LogError(LogTypeEnum _logType, string s)
    {
        var type = _types.Find(l => l.DevLogType == _logType);
        if (!type.Activated) return;
        UnityEngine.Debug.LogError(format(type, s));
    }
}

public class LogType
{
    public string Label;
    public Dev.LogTypeEnum DevLogType;
    public string HexColor;
    public bool Activated;

    public LogType(string _label, Dev.LogTypeEnum _devLogType, string _hexColor, bool _activated)
    {
        Label = _label;
        DevLogType = _devLogType;
        HexColor = _hexColor;
        Activated = _activated;
    }
}
}
