// Stand-in for the engine's WaitForFixedUpdate: resumes after the next fixed step.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
