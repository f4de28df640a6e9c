// Stand-in for the engine's UnityEngine.Profiling namespace, which the game imports; it calls none of its members.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}
