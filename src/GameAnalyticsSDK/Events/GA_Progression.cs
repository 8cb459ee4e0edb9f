using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using GameAnalyticsSDK.Wrapper;

namespace GameAnalyticsSDK.Events
{
    /// <summary>
    /// Convenience overloads that fill the unused progression levels with null and forward to one
    /// GameAnalytics wrapper call. Levels are always filled in order: progression02 is only ever
    /// set together with progression01, and progression03 together with both.
    /// </summary>
    public static class GA_Progression
    {
        /// <summary>
        /// Add a progression event with an optional score attribute.
        /// If you want to use the event filter use:
        /// [progressionStatus]:[progression01]
        /// [progressionStatus]:[progression01]:[progression02]
        /// [progressionStatus]:[progression01]:[progression02]:[progression03]
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, IDictionary<string, object> fields)
        {
            // Without a score the event goes out through AddProgressionEvent.
            CreateEvent(progressionStatus, progression01, null, null, null, fields);
        }

        /// <summary>
        /// Add a progression event with an optional score attribute.
        /// If you want to use the event filter use:
        /// [progressionStatus]:[progression01]
        /// [progressionStatus]:[progression01]:[progression02]
        /// [progressionStatus]:[progression01]:[progression02]:[progression03]
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="progression02">Progression02.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, IDictionary<string, object> fields)
        {
            CreateEvent(progressionStatus, progression01, progression02, null, null, fields);
        }

        /// <summary>
        /// Add a progression event with an optional score attribute.
        /// If you want to use the event filter use:
        /// [progressionStatus]:[progression01]
        /// [progressionStatus]:[progression01]:[progression02]
        /// [progressionStatus]:[progression01]:[progression02]:[progression03]
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="progression02">Progression02.</param>
        /// <param name="progression03">Progression03.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, IDictionary<string, object> fields)
        {
            CreateEvent(progressionStatus, progression01, progression02, progression03, null, fields);
        }

        /// <summary>
        /// Add a progression event with an optional score attribute.
        /// If you want to use the event filter use:
        /// [progressionStatus]:[progression01]
        /// [progressionStatus]:[progression01]:[progression02]
        /// [progressionStatus]:[progression01]:[progression02]:[progression03]
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score, IDictionary<string, object> fields)
        {
            // The int score is wrapped in a nullable, so a score of 0 is still sent as a score
            // rather than treated as absent.
            CreateEvent(progressionStatus, progression01, null, null, score, fields);
        }

        /// <summary>
        /// Add a progression event with an optional score attribute.
        /// If you want to use the event filter use:
        /// [progressionStatus]:[progression01]
        /// [progressionStatus]:[progression01]:[progression02]
        /// [progressionStatus]:[progression01]:[progression02]:[progression03]
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="progression02">Progression02.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score, IDictionary<string, object> fields)
        {
            CreateEvent(progressionStatus, progression01, progression02, null, score, fields);
        }

        /// <summary>
        /// Add a progression event with an optional score attribute.
        /// If you want to use the event filter use:
        /// [progressionStatus]:[progression01]
        /// [progressionStatus]:[progression01]:[progression02]
        /// [progressionStatus]:[progression01]:[progression02]:[progression03]
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="progression02">Progression02.</param>
        /// <param name="progression03">Progression03.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score, IDictionary<string, object> fields)
        {
            CreateEvent(progressionStatus, progression01, progression02, progression03, score, fields);
        }

        /// <summary>
        /// Creates the event.
        /// </summary>
        /// <param name="progressionStatus">Progression status.</param>
        /// <param name="progression01">Progression01.</param>
        /// <param name="progression02">Progression02.</param>
        /// <param name="progression03">Progression03.</param>
        /// <param name="score">Score.</param>
        /// <param name="fields">Fields.</param>
        private static void CreateEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int? score, IDictionary<string, object> fields)
        {
            if (score != null)
            {
                GA_Wrapper.AddProgressionEventWithScore(progressionStatus, progression01, progression02, progression03, (int)score, fields);
            }
            else
            {
                GA_Wrapper.AddProgressionEvent(progressionStatus, progression01, progression02, progression03, fields);
            }
        }
    }
}
