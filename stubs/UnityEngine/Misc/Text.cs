// Stand-in for the engine's UI package namespace (UnityEngine.UI), which the game imports; it uses none of its types.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
    }
}
