/*
 * Inspector settings for a door: its tint, the key ability needed to pass, and its opening sound.
 */
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Actor/Door Model", order = 1)]
    public class DoorModel : ActorModel
    {
        [Header("Door Settings")]
        public Color DoorColor;
        public AbilityModel DoorKey;


        [Header("SFX")]
        public AudioClip DoorOpenSound;
    }
}
