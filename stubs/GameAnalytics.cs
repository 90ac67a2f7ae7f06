// Stand-in for the GameAnalytics SDK: the analytics service can't be had here, so each event is kept
// in order and written to standard output.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType { Undefined, Source, Sink }

    public static class GameAnalytics
    {
        public static readonly List<string> events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record(eventName);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record(flowType + ":" + currency + ":" + amount + ":" + itemType + ":" + itemId);
        }

        static void Record(string analyticsEvent)
        {
            events.Add(analyticsEvent);
            Debug.Log("Analytics: " + analyticsEvent);
        }
    }
}
