using UnityEngine;

namespace Utils.Effects {
    /// <summary>
    /// Easing curves that map a progress in [0, 1] onto a value between two ends.
    /// </summary>
    public static class Ease {

        public enum EaseFunctions {
            Linear,
            EaseIn,
            EaseOut,
            EaseInOut
        }

        /// <summary>
        /// The value at progress t (clamped to [0, 1]) between from and to.
        /// </summary>
        public static float GetEase (EaseFunctions function, float t, float from, float to) {
            t = Mathf.Clamp01 (t);
            switch (function) {
                case EaseFunctions.EaseIn:
                    t = t * t;
                    break;
                case EaseFunctions.EaseOut:
                    t = t * (2f - t);
                    break;
                case EaseFunctions.EaseInOut:
                    t = t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                    break;
            }
            return Mathf.LerpUnclamped (from, to, t);
        }
    }
}
