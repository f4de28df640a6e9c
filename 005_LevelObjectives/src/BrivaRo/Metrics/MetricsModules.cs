/*
 * Two MetricsModule implementations forward game events and purchase transactions to an analytics
 * backend, one through FFFlurryAnalytics and one through Unity Analytics. Both send at most ten
 * event parameters, and when given more they log through MetricsManager and send nothing. They
 * differ on empty parameter sets: the Flurry module sends the bare event name, while the Unity
 * module logs an error and sends nothing. Pause and dispose hooks are empty in both, as is the
 * Unity module's Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace BrivaRo.Metrics
{
    public class FlurryAnalyticsModule : MetricsModule
    {
        public const string INIT_PARAM_KEY = "FlurryKey";

        public override void Init(Dictionary<string, object> initDict = null)
        {
            // Without a FlurryKey entry the module is not initialised and only logs; later
            // LogEvent calls still go to FFFlurryAnalytics.
            if (initDict == null || !initDict.ContainsKey(INIT_PARAM_KEY))
            {
                MetricsManager.Log($"Could not find {INIT_PARAM_KEY} key in init dictionary");
            }
            else
            {
                FFFlurryAnalytics.initialise(initDict[INIT_PARAM_KEY] as string);
                MetricsManager.Log("Flurry Analytics Initialised");
            }
        }

        public override void LogEvent(string eventType, string eventName, Dictionary<string, object> eventParameters)
        {
            if (eventParameters == null || eventParameters.Count == 0)
            {
                FFFlurryAnalytics.logEvent(eventName);
            }
            else
            {
                // More than ten parameters ends the call here, so that event is not sent at all.
                if (eventParameters.Count > 10)
                {
                    MetricsManager.Log("Number of params in Analytics Event:" + eventName + " is " + eventParameters.Count + ", only first ten will be logged");
                    return;
                }

                Dictionary<string, string> eventParametersParsed = new Dictionary<string, string>();

                Dictionary<string, object>.Enumerator dictEnum = eventParameters.GetEnumerator();

                // Each value is cast with 'as string', so a value that is not already a string is
                // passed on as null; LogTransaction converts its price with ToString before
                // passing it.
                while (dictEnum.MoveNext())
                {
                    eventParametersParsed.Add(dictEnum.Current.Key, dictEnum.Current.Value as string);
                }

                MetricsManager.Log("Logging event: " + eventName);
                FFFlurryAnalytics.logEvent(eventName, eventParametersParsed);
            }
        }

        public override void LogTransaction(string eventType, string productId, decimal localPrice, 
            string localCurrency, string storeItemName, string storeFrontName)
        {
            // The transaction becomes an ordinary event with three parameters: product ID,
            // currency code and price as text; the store item and store front names are not sent.
            LogEvent(eventType, MetricsManager.IAP_PURCHASE_EVENT_NAME, new Dictionary<string, object>
            {
                { MetricsManager.ITEM_NAME_PARAM, productId },
                { MetricsManager.CURRENCY_CODE_PARAM, localCurrency},
                { MetricsManager.COST_PARAM, localPrice.ToString() }
            });
        }

        public override void ApplicationPaused(bool isPaused)
        {
            
        }

        public override void Dispose()
        {
            
        }
    }

    public class UnityAnalyticsModule : MetricsModule
    {
        public UnityAnalyticsModule() : base()
        {

        }

        public override void Init(Dictionary<string, object> initDict)
        {

        }

        public override void ApplicationPaused(bool isPaused)
        {

        }

        public override void Dispose()
        {

        }

        public override void LogEvent(string eventType, string eventName, Dictionary<string, object> eventParameters)
        {
            // Only 1 to 10 parameters reach Analytics.CustomEvent; null, empty and larger sets are
            // logged and dropped.
            if (eventParameters != null && eventParameters.Count > 0 && eventParameters.Count <= 10)
            {
                Analytics.CustomEvent(eventName, eventParameters);
            }
            else if (eventParameters != null && eventParameters.Count > 10)
            {
                MetricsManager.Log("Analytics Error Sending " + eventName + ", more than 10 event parameters were given.");
            }
            else
            {
                MetricsManager.Log("Analytics Error Sending " + eventName + ", insufficient event parameters.");
            }
        }

        public override void LogTransaction(string eventType, string productId, decimal localPrice, string localCurrency, string storeItemName, string storeFrontName)
        {
            // Unlike the Flurry module, all five transaction fields go straight to Unity's
            // Analytics.Transaction.
            Analytics.Transaction(productId, localPrice, localCurrency, storeItemName, storeFrontName);
        }
    }
}
