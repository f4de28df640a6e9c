// Stand-in for Google Play Games' Misc: the plugin's argument checks.
using System;

namespace GooglePlayGames.OurUtils
{
    public static class Misc
    {
        public static T CheckNotNull<T>(T value)
        {
            if (value == null)
            {
                throw new NullReferenceException();
            }
            return value;
        }
    }
}
