// Stand-in for the engine's PhysicMaterialCombine: how two materials' friction or bounce combine.
namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Minimum = 2,
        Multiply = 1,
        Maximum = 3
    }
}
