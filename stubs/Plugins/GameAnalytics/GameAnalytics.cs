// Stand-in for the GameAnalytics plug-in (GameAnalyticsSDK): the analytics service prints each event on one line.
using System;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GA_Resource
    {
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSource = 1
        }
    }

    public static class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusStart = 1
        }
    }

    public static class GameAnalytics
    {
        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            GA_Wrapper.Send("resource", flowType.ToString().Replace("GAResourceFlowType", ""), currency, amount, itemType, itemId);

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01) =>
            GA_Wrapper.Send("progression", status.ToString().Replace("GAProgressionStatus", ""), progression01);

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) =>
            GA_Wrapper.Send("business", currency, amount, itemType, itemId, cartType);
    }

    public static class GA_Wrapper
    {
        public static void AddDesignEvent(string eventName, float eventValue) => Send("design", eventName, eventValue);

        public static void AddDesignEvent(string eventName) => Send("design", eventName);

        public static void AddErrorEvent(GA_Error.GAErrorSeverity severity, string message) =>
            Send("error", severity.ToString().Replace("GAErrorSeverity", ""), message);

        /// <summary>
        /// Unlike the SDK, which queues events and sends them to GameAnalytics, this only logs one
        /// line: the parts joined by spaces, with numbers in invariant culture.
        /// </summary>
        internal static void Send(params object[] parts) => Debug.Log("[GameAnalytics] " + string.Join(" ", Array.ConvertAll(parts, p => Convert.ToString(p, CultureInfo.InvariantCulture))));
    }
}
