// Stand-in for Firebase's FirebaseAnalytics: accepts each call and prints it.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Console.WriteLine("[Firebase] analytics collection " + (enabled ? "enabled" : "disabled"));
        }
    }
}
