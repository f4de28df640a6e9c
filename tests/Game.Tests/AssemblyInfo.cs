using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    internal static class ServerClock
    {
        /// <summary>
        /// The competition's level changes with the server's day; the tests ride Level B's, so the
        /// stand-in server's clock starts at noon of one.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void PinToALevelBDay()
        {
            System.Environment.SetEnvironmentVariable("SELNOREL_CLOCK", "2026-12-13T12:00:00Z");
        }
    }
}
