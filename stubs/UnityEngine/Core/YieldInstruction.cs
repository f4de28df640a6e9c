// Stand-in for the engine's YieldInstruction: the base of the things a coroutine can wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
