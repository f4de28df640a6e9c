// Stand-in for the engine's SkinQuality: how many bones may affect a vertex.
namespace UnityEngine
{
    public enum SkinQuality
    {
        Auto = 0,
        Bone1 = 1,
        Bone2 = 2,
        Bone4 = 4
    }
}
