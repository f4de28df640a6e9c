// Stand-in for the engine's CollisionDetectionMode: a setting only; there are no dynamics.
namespace UnityEngine
{
    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2
    }
}
