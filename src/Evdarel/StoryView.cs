/*
 * Story message asset, creatable from the asset menu. It holds which character image to show, the
 * player's options, the story that follows, and a voice-over clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "StoryView_", menuName = "View/Story", order = 2)]
    public class StoryView : MessageView
    {
        public enum CharacterImageEnum
        {
            PLAYER,
            MENTOR,
            COMPANY,
            NONE
        }

        public StoryView.CharacterImageEnum StoryImageType;
        public List<StoryOption> StoryOptions;
        public StoryView NextStory;
        public AudioClip VoiceOver;
    }

}
