/*
 * Wraps the FlurryAnalytics singleton in static calls that share one initialised flag: initialise
 * must run first, and until then every logging, timed-event and age call returns without reaching
 * the SDK. The ad-related members return defaults or do nothing.
 */
using BrivaRo.Adverts;
using KHD;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FFFlurry
{
    /// <summary>
    /// Static, so it covers every caller; once set it stays true and later initialise calls are
    /// ignored.
    /// </summary>
    static bool IsInitialized = false;

    public static void initialise(string api)
    {
        if (!IsInitialized)
        {
            IsInitialized = true;
            Debug.Log("Flurry Initialised : " + api);
            // SDK debug logging and the app version, taken from what BuildConfig returns for
            // "BuildVersion", are both set before the session is started with the given api
            // string.
            FlurryAnalytics.Instance.SetDebugLogEnabled(true);
            FlurryAnalytics.Instance.SetAppVersion(BuildConfig.GetData("BuildVersion"));
            FlurryAnalytics.Instance.StartSession(string.Empty, api, true);
        }
    }

    public static void setAdSpaces(string cpSpace, string cbSpace)
    {
    }

    public static bool isAvailable(FFAdSector.AdType type)
    {
        bool varOut = false;
        return varOut;
    }

    public static void showAd(FFAdSector.AdType type, Action<AdvertDisplayResult> callback)
    {
    }

    public static void cacheAdverts()
    {
    }

    public static void startSession()
    {
    }

    public static void endSession()
    {
        if (!IsInitialized)
        {
            return;
        }
    }

    public static void logEvent(string eventName, bool shouldPrintLog = false)
    {
        if (!IsInitialized)
        {
            return;
        }

        // The event name goes to the Unity console on every call; shouldPrintLog is only passed on
        // to the SDK and does not gate this line.
        Debug.Log("Flurry eventName : " + eventName);
        FlurryAnalytics.Instance.LogEvent(eventName, shouldPrintLog);
    }

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool printLogStatment = false)
    {
        if (!IsInitialized)
        {
            return;
        }

        Debug.Log("Flurry eventName : " + eventName);
        FlurryAnalytics.Instance.LogEventWithParameters(eventName, parameters, printLogStatment);
    }

    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters = null)
    {
        if (!IsInitialized)
        {
            return;
        }

        FlurryAnalytics.Instance.EndTimedEvent(eventName, null);
    }

    public static void setAge(int age)
    {
        if (!IsInitialized)
        {
            return;
        }

        FlurryAnalytics.Instance.SetAge(age);
    }

    /// <summary>
    /// Calls to these helpers compile away unless DEBUG_ADVERTS is defined; each message is
    /// prefixed with "[FFAdverts]".
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_ADVERTS")]
    private static void LogDebug(string msg)
    {
        Debug.Log(string.Format("[FFAdverts] {0}", msg));
    }

    [System.Diagnostics.Conditional("DEBUG_ADVERTS")]
    private static void LogWarning(string msg)
    {
        Debug.LogWarning(string.Format("[FFAdverts] {0}", msg));
    }

    [System.Diagnostics.Conditional("DEBUG_ADVERTS")]
    private static void LogError(string msg)
    {
        Debug.LogError(string.Format("[FFAdverts] {0}", msg));
    }
}
