// Stand-in for the engine's GradientMode.
namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }
}
