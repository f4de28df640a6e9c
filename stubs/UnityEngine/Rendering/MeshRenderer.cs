// Stand-in for the engine's MeshRenderer: draws its MeshFilter's mesh (here: nothing is drawn).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
