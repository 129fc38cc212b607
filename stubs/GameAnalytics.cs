// Stand-in for the GameAnalytics SDK (namespace GameAnalyticsSDK): keeps every event it is sent in GameAnalytics.Sent
// and prints it with Debug.Log. Nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static readonly List<string> Sent = new List<string>();

        static void Keep(string e) { Sent.Add(e); Debug.Log("[GameAnalytics] " + e); }

        public static void Initialize() { Keep("initialize"); }
        public static void NewDesignEvent(string eventName) { Keep("design " + eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Keep("design " + eventName + " " + eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Keep("progression " + progressionStatus + " " + progression01 + " " + score);
        }
        /// <summary>
        /// The receipt and signature are dropped from the kept event; the real SDK sends them for
        /// purchase validation.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Keep("business " + currency + " " + amount + " " + itemType + " " + itemId + " " + cartType);
        }
    }
}
