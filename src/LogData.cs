/*
 * Serializable log data grouped by level. Logs builds seven LogData slots, and each slot holds
 * lists of conversations, items, secrets and hints. The four entry types define equality on chosen
 * fields only, so list lookups such as Contains treat entries with matching fields as the same
 * entry. Typed Equals rejects null, and object Equals also rejects any object whose runtime type
 * differs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using CharacterImageEnum = Evdarel.StoryView.CharacterImageEnum;
using Evdarel;

[Serializable]
public class Logs
{
    public List<LogData> Data;

    public Logs()
    {
        Data = new List<LogData>();
        // Creates slots 0 to 6, so Data[i].LevelIndex equals i.
        for (int i =0; i< 7; i++)
        {
            Data.Add(new LogData(i));
        }
    }
}

[Serializable]
public class LogData
{
    public int LevelIndex;
    public List<ConversationData> Conversations;
    public List<ItemData> Items;
    public List<SecretData> SecretTexts;
    public List<HintData> Hints;

    /// <summary>
    /// The constructor leaves every list empty rather than null.
    /// </summary>
    public LogData(int _levelIndex)
    {
        LevelIndex = _levelIndex;
        Conversations = new List<ConversationData>();
        Items = new List<ItemData>();
        SecretTexts = new List<SecretData>();
        Hints = new List<HintData>();
    }
}

[Serializable]
public class HintData: IEquatable<HintData>
{
    public string Message;

    public bool Equals(HintData other)
    {
        if (other == null)
        {
            return false;
        }

        // Two hints with the same message are equal even if they are different objects.
        return Message == other.Message;
    }

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(null, obj))
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires the exact same runtime type, so an instance of a subclass never equals a base
        // instance.
        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Equals(obj as HintData);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

[Serializable]
public class ConversationData : IEquatable<ConversationData>
{
    public CharacterImageEnum Character;
    public string Message;

    public bool Equals(ConversationData other)
    {
        if (other == null)
        {
            return false;
        }

        // Both character and message must match, so the same line spoken by another character
        // counts as a different entry.
        return Message == other.Message && Character == other.Character;
    }

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(null, obj))
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Equals(obj as ConversationData);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

[Serializable]
public class ItemData : IEquatable<ItemData>
{
    public string ItemName;
    [SerializeField] public AbilityModel.AbilityTypeEnum ItemType;
    public string ItemDescription;

    public bool Equals(ItemData other)
    {
        if (other == null)
        {
            return false;
        }

        // ItemDescription is ignored, so items with the same name and type but different
        // descriptions compare equal.
        return ItemName == other.ItemName && ItemType == other.ItemType;
    }

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(null, obj))
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Equals(obj as ItemData);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

[Serializable]
public class SecretData : IEquatable<SecretData>
{
    public string SecretTitle;
    public string SecretText;
    public string[] SecretWords;

    public bool Equals(SecretData other)
    {
        if (other == null)
        {
            return false;
        }

        // Only the title is compared; SecretText and SecretWords play no part in equality.
        return SecretTitle == other.SecretTitle;
    }

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(null, obj))
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return this.Equals(obj as SecretData);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
