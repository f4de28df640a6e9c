using UnityEngine;

/// <summary>
/// Hierarchy helpers.
/// </summary>
public static class Generic
{
    /// <summary>
    /// Parents the child to the parent and puts it at the parent's origin, unrotated, at unit scale.
    /// </summary>
    public static void ObjectAttach(Transform child, Transform parent)
    {
        child.SetParent(parent, false);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }

    public static void DestroyChildren(GameObject parent)
    {
        DestroyChildren(parent.transform);
    }

    public static void DestroyChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject child = parent.GetChild(i).gameObject;
            // Detached at once so the parent counts no children this frame.
            child.transform.SetParent(null, false);
            Object.Destroy(child);
        }
    }

    /// <summary>
    /// Deactivates the children when hide is set and activates them otherwise.
    /// </summary>
    public static void HideChildren(Transform parent, bool hide)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(!hide);
        }
    }

    public static string GameObjectPath(GameObject obj)
    {
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    public static void ForceLayer(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            ForceLayer(child.gameObject, layer);
        }
    }
}
