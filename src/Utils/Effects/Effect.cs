using System.Collections;
using UnityEngine;

namespace Utils.Effects {
    /// <summary>
    /// Base of the effects: each time it is enabled it runs once over Duration, calling InitEffect,
    /// then UpdateEffect every frame with currentTime, then CleanUpEffect at the end.
    /// </summary>
    public abstract class Effect : MonoBehaviour {

        /// <summary>
        /// The effect duration in seconds.
        /// </summary>
        [Header ("Effect timing")]
        [Tooltip ("The effect duration in seconds.")]
        public float Duration = 1f;

        /// <summary>
        /// Seconds since the effect started.
        /// </summary>
        protected float currentTime;

        protected abstract void InitEffect ();

        protected abstract void UpdateEffect ();

        protected abstract void CleanUpEffect ();

        void OnEnable () {
            StartCoroutine (RunEffect ());
        }

        IEnumerator RunEffect () {
            currentTime = 0f;
            InitEffect ();
            while (currentTime < Duration) {
                UpdateEffect ();
                yield return null;
                currentTime += Time.deltaTime;
            }
            CleanUpEffect ();
        }
    }
}
