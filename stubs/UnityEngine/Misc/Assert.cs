// Stand-in for the engine's UnityEngine.Assertions namespace, which the game imports; it calls none of its members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
