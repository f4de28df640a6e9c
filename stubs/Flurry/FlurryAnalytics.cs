// Stand-in for the Flurry plugin's FlurryAnalytics: accepts each session setting and event and prints it.
using System;
using System.Collections.Generic;

namespace KHD
{
    public class FlurryAnalytics
    {
        static readonly FlurryAnalytics s_Instance = new FlurryAnalytics();

        public static FlurryAnalytics Instance
        {
            get { return s_Instance; }
        }

        public void SetDebugLogEnabled(bool enabled)
        {
            Print("debug log " + (enabled ? "enabled" : "disabled"));
        }

        public void SetAppVersion(string version)
        {
            Print("app version " + version);
        }

        public void StartSession(string iosApiKey, string androidApiKey, bool sendCrashReports)
        {
            Print("session started (iOS key '" + iosApiKey + "', Android key '" + androidApiKey + "', crash reports " + sendCrashReports + ")");
        }

        public void LogEvent(string eventName, bool isTimed)
        {
            Print("event " + eventName + (isTimed ? " (timed)" : string.Empty));
        }

        public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
        {
            Print("event " + eventName + (isTimed ? " (timed) " : " ") + global::MiniJSON.Json.Serialize(parameters));
        }

        public void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
        {
            Print("end timed event " + eventName + (parameters != null ? " " + global::MiniJSON.Json.Serialize(parameters) : string.Empty));
        }

        public void SetAge(int age)
        {
            Print("age " + age);
        }

        static void Print(string message)
        {
            Console.WriteLine("[Flurry] " + message);
        }
    }
}
