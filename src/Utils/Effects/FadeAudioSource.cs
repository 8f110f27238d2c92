using UnityEngine;

/// <summary>
/// Utility class which applies a fade on a audio source.
/// </summary>
namespace Utils.Effects {
    public class FadeAudioSource : Effect {

        /// <summary>
        /// The start alpha value.
        /// </summary>
        [Header ("Effect parameters")]
        [Tooltip ("The start alpha value.")]
        public float Start;

        /// <summary>
        /// The end alpha value.
        /// </summary>
        [Tooltip ("The end alpha value.")]
        public float End = 1f;

        /// <summary>
        /// The ease function to use.
        /// </summary>
        [Tooltip ("The ease function to use.")]
        public Ease.EaseFunctions EaseFunction;

        /// <summary>
        /// The audio sources to modify.
        /// </summary>
        AudioSource[] audioSources;

        /// <summary>
        /// Saves the start volumes of all audio sources.
        /// </summary>
        float[] volumes;

        protected override void InitEffect () {
            // Only sources on this GameObject are collected, not those on its children.
            audioSources = GetComponents<AudioSource> ();
            volumes = new float[audioSources.Length];
            for (int i = 0; i < audioSources.Length; i++) {
                volumes[i] = audioSources[i].volume;
            }
        }

        protected override void UpdateEffect () {
            float value;
            if (Start > End) {
                value = Start + End - Ease.GetEase (EaseFunction, currentTime / Duration, End, Start);
            } else {
                value = Ease.GetEase (EaseFunction, currentTime / Duration, Start, End);
            }
            // Every source receives the same absolute volume; the volumes saved in InitEffect are
            // not used to scale it.
            for (int i = 0; i < audioSources.Length; i++) {
                volumes[i] = value;
                audioSources[i].volume = volumes[i];
            }
        }

        /// <summary>
        /// Snaps every source to End once the effect finishes, so the last frame's progress value
        /// cannot leave the volume short of the end level.
        /// </summary>
        protected override void CleanUpEffect () {
            for (int i = 0; i < audioSources.Length; i++) {
                volumes[i] = End;
                audioSources[i].volume = volumes[i];
            }
        }
    }
}
