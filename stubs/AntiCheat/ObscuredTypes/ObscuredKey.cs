// Stand-in helper for AntiCheat's obscured types: hands each new value its own non-zero mask key.
using System.Threading;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        static int s_Counter;

        /// <summary>A well-mixed key from a counter, so a run repeats exactly; never 0.</summary>
        internal static int Next()
        {
            uint x = (uint)Interlocked.Increment(ref s_Counter) * 2654435761u;
            x ^= x >> 16;
            x *= 0x45d9f3bu;
            x ^= x >> 16;
            return x == 0 ? 0x5bd1e995 : (int)x;
        }

        internal static long NextLong()
        {
            return ((long)Next() << 32) ^ (uint)Next();
        }
    }
}
