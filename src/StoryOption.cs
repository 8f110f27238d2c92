/*
 * Serializable pairing of an option's display text with the action it triggers.
 */
using UnityEngine;

[System.Serializable]
public class StoryOption
{
    public string StoryOptionText;
    public StoryOptionAction StoryAction;
}
