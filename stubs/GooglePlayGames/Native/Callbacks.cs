// Stand-in for Google Play Games' Callbacks: wraps a callback to run on the game thread, which is the only thread here.
using System;

public static class Callbacks
{
    public static Action<T1, T2> AsOnGameThreadCallback<T1, T2>(Action<T1, T2> callback)
    {
        return (a, b) =>
        {
            if (callback != null)
            {
                callback(a, b);
            }
        };
    }

    public static Action<T1, T2, T3> AsOnGameThreadCallback<T1, T2, T3>(Action<T1, T2, T3> callback)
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
