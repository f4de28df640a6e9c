// Stand-in for the engine's QueryTriggerInteraction: whether a physics query reports trigger colliders.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }
}
