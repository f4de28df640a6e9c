using UnityEngine;

/// <summary>
/// Destroys a mesh made at runtime when the object that owns it is destroyed.
/// </summary>
public class MeshDestroyer : MonoBehaviour
{
    public Mesh meshToDestroy;

    void OnDestroy()
    {
        if (meshToDestroy != null)
        {
            Destroy(meshToDestroy);
            meshToDestroy = null;
        }
    }
}
