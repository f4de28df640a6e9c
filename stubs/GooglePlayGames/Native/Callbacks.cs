// Stand-in for Google Play Games' Callbacks (obfuscated as db): wraps a callback to run on the game thread, which is the only thread here.
using System;

public static class db
{
    public static Action<T1, T2> amz<T1, T2>(Action<T1, T2> callback)
    {
        return (a, b) =>
        {
            if (callback != null)
            {
                callback(a, b);
            }
        };
    }

    public static Action<T1, T2, T3> ana<T1, T2, T3>(Action<T1, T2, T3> callback)
    {
        return (a, b, c) =>
        {
            if (callback != null)
            {
                callback(a, b, c);
            }
        };
    }
}
