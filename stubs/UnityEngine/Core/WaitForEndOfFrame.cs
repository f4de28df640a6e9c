// Stand-in for the engine's WaitForEndOfFrame: resumes after LateUpdate of the frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
