// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics and .Wrapper.GA_Wrapper): records and logs the events it is sent; no network.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    // One event as it would have been sent.
    public class GAEvent
    {
        public string Category;
        public string Text;
        public float? Value;
        public IDictionary<string, object> Fields;
        public override string ToString() => Category + " " + Text + (Value.HasValue ? " = " + Value.Value.ToString(CultureInfo.InvariantCulture) : "");
    }

    public static class GameAnalytics
    {
        // Every event sent since the last reset, oldest first (read by tests).
        public static readonly List<GAEvent> SentEvents = new List<GAEvent>();
        static bool initialized;

        public static void Initialize()
        {
            initialized = true;
            Debug.Log("GameAnalytics: initialized (events are recorded locally)");
        }

        /// <summary>
        /// GameAnalytics rejects a design event id that is empty or has more than five
        /// colon-separated parts, but this stub records any text.
        /// </summary>
        public static void NewDesignEvent(string eventName) => Record("design", eventName, null, null);
        public static void NewDesignEvent(string eventName, float eventValue) => Record("design", eventName, eventValue, null);

        /// <summary>
        /// GameAnalytics drops a resource event whose currency or item type is not among those set
        /// in its settings, but this stub records any values.
        /// </summary>
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
            => Record("resource", string.Join(":", flowType, currency, itemType, itemId), amount, null);

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
            => Record("business", string.Join(":", currency, itemType, itemId, cartType), amount,
                new Dictionary<string, object> { { "receipt", receipt }, { "signature", signature } });

        internal static void Record(string category, string text, float? value, IDictionary<string, object> fields)
        {
            var e = new GAEvent { Category = category, Text = text, Value = value, Fields = fields };
            if (!initialized) Debug.LogWarning("GameAnalytics: event sent before Initialize: " + e);
            SentEvents.Add(e);
            Debug.Log("GameAnalytics: " + e);
        }

        internal static void Reset()
        {
            SentEvents.Clear();
            initialized = false;
        }
    }
}

namespace GameAnalyticsSDK.Wrapper
{
    public static class GA_Wrapper
    {
        public static void AddProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, IDictionary<string, object> fields)
            => GameAnalytics.Record("progression", Path(progressionStatus, progression01, progression02, progression03), null, fields);

        public static void AddProgressionEventWithScore(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score, IDictionary<string, object> fields)
            => GameAnalytics.Record("progression", Path(progressionStatus, progression01, progression02, progression03), score, fields);

        // status:01[:02[:03]], the levels given in order.
        static string Path(GAProgressionStatus status, params string[] levels)
            => string.Join(":", new[] { status.ToString() }.Concat(levels.TakeWhile(l => !string.IsNullOrEmpty(l))));
    }
}
