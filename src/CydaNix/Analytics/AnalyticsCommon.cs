/*
 * Static front for GoogleAnalyticsV4: StartSession caches the instance and starts a session, and
 * every logging method checks that cached reference first, so calls made before StartSession, or
 * when getInstance returns null, are dropped without error. Enum arguments are sent as their
 * member names via Enum.GetName, so renaming a member changes the text that is reported.
 */
namespace CydaNix.Analytics
{
    using System;
    using UnityEngine;

    public class AnalyticsCommon
    {
        /// <summary>
        /// Written only by StartSession; all other methods just read it.
        /// </summary>
        private static GoogleAnalyticsV4 gua;

        public enum EvCategory
        {
            NONE,
            MetaInteraction,
            UIInteraction,
            LevelInteraction,
            Timings,
        }

        public enum EvAction
        {
            NONE,
            StartNewGame,
            ContinueGame,
            EndGame,
            PauseGame,
            Secret,
            TapAbilities,
            TapProgressBar,
            DismissMessage,
            DismissHint,
            Detected,
            Died,
            AbilityUsed,
        }

        public enum EvLabel
        {
            NONE,
            Level,
            BySecurityCamera,
            BySentinel,
            ByDrone,
            GameTime,
            LevelTime,
        }

        public static void StartSession()
        {
            gua = GoogleAnalyticsV4.getInstance();
            if (gua != null)
            {
                gua.StartSession();
            }
        }

        /// <summary>
        /// Example: (LevelInteraction, Died, BySentinel) sends category "LevelInteraction", action
        /// "Died", label "BySentinel" and value -1 unless given. An integer cast outside an enum
        /// gives null from Enum.GetName.
        /// </summary>
        public static void GUAEventHit(EvCategory category, EvAction action, EvLabel label, long value = -1)
        {
            if (gua != null)
            {
                gua.LogEvent(
                    new EventHitBuilder()
                        .SetEventCategory(Enum.GetName(typeof(EvCategory), category))
                        .SetEventAction(Enum.GetName(typeof(EvAction), action))
                        .SetEventLabel(Enum.GetName(typeof(EvLabel), label))
                        .SetEventValue(value)
                    );
            }
        }

        /// <summary>
        /// Same hit as the enum overload, but the label text is passed as given, for labels EvLabel
        /// does not name.
        /// </summary>
        public static void GUAEventHit(EvCategory category, EvAction action, string label, long value = -1)
        {
            if (gua != null)
            {
                gua.LogEvent(
                    new EventHitBuilder()
                        .SetEventCategory(Enum.GetName(typeof(EvCategory), category))
                        .SetEventAction(Enum.GetName(typeof(EvAction), action))
                        .SetEventLabel(label)
                        .SetEventValue(value)
                    );
            }
        }

        /// <summary>
        /// The screen name is passed through unchanged.
        /// </summary>
        public static void GUAScreenHit(string screenName)
        {
            if (gua != null)
            {
                gua.LogScreen(new AppViewHitBuilder().SetScreenName(screenName));
            }
        }

        /// <summary>
        /// isFatal defaults to false, so the exception is reported as non-fatal.
        /// </summary>
        public static void GUALogException(string ExceptionDescription, bool isFatal = false)
        {
            if (gua != null)
            {
                gua.LogException(new ExceptionHitBuilder()
                    .SetExceptionDescription(ExceptionDescription)
                    .SetFatal(isFatal));
            }
        }

        /// <summary>
        /// Only the category comes from an enum; interval, name and label are passed through
        /// unchanged.
        /// </summary>
        public static void GUALogTiming(EvCategory category, long interval, string name, string label)
        {
            if (gua != null)
            {
                gua.LogTiming(new TimingHitBuilder()
                    .SetTimingCategory(Enum.GetName(typeof(EvCategory), category))
                    .SetTimingInterval(interval)
                    .SetTimingName(name)
                    .SetTimingLabel(label));
            }
        }
    }
}
