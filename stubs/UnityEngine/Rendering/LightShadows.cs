// Stand-in for the engine's LightShadows: the kind of shadows a light casts.
namespace UnityEngine
{
    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }
}
