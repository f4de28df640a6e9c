// Stand-in for the engine's Analytics: accepts each event and transaction and prints it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            Console.WriteLine("[Analytics] event " + customEventName + " " + global::MiniJSON.Json.Serialize(eventData));
            return AnalyticsResult.Ok;
        }

        /// <summary>
        /// Receipt and signature are ignored here, unlike Unity.
        /// </summary>
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Console.WriteLine("[Analytics] transaction " + productId + " " + amount + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}
