// Stand-in for the engine's RigidbodyInterpolation: a setting only; nothing is interpolated.
namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }
}
