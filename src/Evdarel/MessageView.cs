/*
 * Empty serializable ScriptableObject base that StoryView derives from for message assets.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class MessageView : ScriptableObject
    {
    }
}
