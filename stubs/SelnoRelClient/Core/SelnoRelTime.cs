// Stand-in for the game-server client's server time: the in-memory server's clock, and conversions to and from epoch milliseconds.
using System;

namespace SelnoRelClient
{
    public static class SelnoRelTime
    {
        static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UtcNow
        {
            get { return SelnoRelServer.UtcNow; }
        }

        public static long UtcNowMillis
        {
            get { return Convert(UtcNow); }
        }

        /// <summary>Milliseconds since the epoch; a local time is taken as local.</summary>
        public static long Convert(DateTime time)
        {
            return DateTimeToEpoch(time, true);
        }

        public static DateTime Convert(long millis, DateTimeKind kind = DateTimeKind.Utc)
        {
            DateTime utc = s_Epoch.AddTicks(millis * TimeSpan.TicksPerMillisecond);
            return kind == DateTimeKind.Local ? utc.ToLocalTime() : DateTime.SpecifyKind(utc, kind);
        }

        /// <summary>Milliseconds since the epoch; with toUniversal a local time is converted first; otherwise the time is read as UTC.</summary>
        public static long DateTimeToEpoch(DateTime time, bool toUniversal = true)
        {
            if (toUniversal && time.Kind == DateTimeKind.Local)
            {
                time = time.ToUniversalTime();
            }
            return (time.Ticks - s_Epoch.Ticks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>The epoch milliseconds of the UTC midnight that starts the time's day.</summary>
        public static long GetStartOfDay(DateTime time)
        {
            DateTime utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
            return DateTimeToEpoch(DateTime.SpecifyKind(utc.Date, DateTimeKind.Utc), false);
        }

        /// <summary>The epoch milliseconds of the UTC midnight that ends the time's day (the start of the next).</summary>
        public static long GetEndOfDay(DateTime time)
        {
            return GetStartOfDay(time) + TimeSpan.TicksPerDay / TimeSpan.TicksPerMillisecond;
        }
    }
}
