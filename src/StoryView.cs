using UnityEngine;
using Evdarel;

/// <summary>
/// Links a story option to what happens when it is chosen: CLOSE ends the story, GOTO moves on to
/// TargetView.
/// </summary>
[System.Serializable]
public class StoryOptionAction
{
    public enum StoryActionEnum
    {
        CLOSE,
        GOTO,
    }

    public StoryActionEnum StoryActionType;
    public MessageView TargetView;
}

/// <summary>
/// Pairs a character type with its portrait and sound effect.
/// </summary>
[System.Serializable]
public class StoryCharacter
{
    public StoryView.CharacterImageEnum CharacterType;
    public Sprite CharacterImage;
    public AudioClip SFX;
}
