/*
 * Computes axis-aligned bounding boxes for groups of meshes or box colliders. MeshBounds and
 * ColliderBounds share one approach. They take the eight corners of each item's local box, carry
 * them through the item's local-to-world matrix and then through the supplied world-to-local
 * matrix, and keep a running min and max over every corner. The Bounds extension works in world
 * space instead. It averages the centres of the chosen renderers and colliders, seeds a zero-size
 * box there and grows it with Unity's Encapsulate. The three methods share no state and can be
 * called in any order.
 */
using UnityEngine;

public static class GameObject_Bounds
{
    /// <summary>
    /// The result is in whatever space _worldToLocalMatrix maps world space into; an identity
    /// matrix gives world space. At least one filter with a mesh is needed for a usable box,
    /// because min and max start at opposite float extremes and stay there if nothing is measured.
    /// </summary>
    public static Bounds MeshBounds(MeshFilter[] _meshFilters, Matrix4x4 _worldToLocalMatrix)
    {
        // Starting min at the largest float and max at the smallest means the first corner
        // compared sets both on every axis.
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        for(int filterIndex = 0; filterIndex < _meshFilters.Length; filterIndex++)
        {
            // Applied right to left: a local point first goes to world space through the filter's
            // own transform, then into the target space.
            Matrix4x4 transform = _worldToLocalMatrix * _meshFilters[filterIndex].transform.localToWorldMatrix;

            Mesh mesh = _meshFilters[filterIndex].sharedMesh;
            // A filter with no mesh is logged with its GameObject as context and skipped, so it
            // neither grows nor shrinks the result.
            if(mesh == null)
            {
                Debug.LogError("GameObject_Bounds.MeshBounds -- Mesh filter [" + _meshFilters[filterIndex].name + "] does not reference a mesh. Did you forget to drag one onto [" + _meshFilters[filterIndex].name, _meshFilters[filterIndex].gameObject);
                continue;
            }

            // mesh.bounds is in the mesh's own space. Once a rotation is involved, any corner can
            // become the extreme on an axis, so all eight corners are transformed rather than just
            // min and max.
            Bounds localBounds = mesh.bounds;
            // The eight min/max combinations per axis; their order does not matter because only
            // their extremes are kept.
            Vector3[] localPoints = new Vector3[]{
                new Vector3(localBounds.min.x, localBounds.min.y, localBounds.min.z),
                new Vector3(localBounds.max.x, localBounds.min.y, localBounds.min.z),
                new Vector3(localBounds.max.x, localBounds.max.y, localBounds.min.z),
                new Vector3(localBounds.max.x, localBounds.max.y, localBounds.max.z),
                new Vector3(localBounds.min.x, localBounds.max.y, localBounds.max.z),
                new Vector3(localBounds.min.x, localBounds.min.y, localBounds.max.z),
                new Vector3(localBounds.max.x, localBounds.min.y, localBounds.max.z),
                new Vector3(localBounds.min.x, localBounds.max.y, localBounds.min.z)
            };
            // Despite the name, these points are in the target space given by the combined matrix,
            // not necessarily world space.
            Vector3[] worldPoints = new Vector3[]{transform.MultiplyPoint(localPoints[0]),
                transform.MultiplyPoint(localPoints[1]),
                transform.MultiplyPoint(localPoints[2]),
                transform.MultiplyPoint(localPoints[3]),
                transform.MultiplyPoint(localPoints[4]),
                transform.MultiplyPoint(localPoints[5]),
                transform.MultiplyPoint(localPoints[6]),
                transform.MultiplyPoint(localPoints[7]),
            };
            // Per-axis extremes over all corners. For example, corners at x = -1 and x = 3 leave
            // min.x = -1 and max.x = 3.
            for(int pointIndex = 0; pointIndex < worldPoints.Length; pointIndex++)
            {
                if(min.x > worldPoints[pointIndex].x) min.x = worldPoints[pointIndex].x;
                if(min.y > worldPoints[pointIndex].y) min.y = worldPoints[pointIndex].y;
                if(min.z > worldPoints[pointIndex].z) min.z = worldPoints[pointIndex].z;

                if(max.x < worldPoints[pointIndex].x) max.x = worldPoints[pointIndex].x;
                if(max.y < worldPoints[pointIndex].y) max.y = worldPoints[pointIndex].y;
                if(max.z < worldPoints[pointIndex].z) max.z = worldPoints[pointIndex].z;
            }
        }

        // The centre is the midpoint and the size is the full extent. For example, min (0,0,0) and
        // max (2,4,6) give centre (1,2,3) and size (2,4,6).
        return new Bounds(Vector3.Lerp(min, max, 0.5f), max - min);
    }


    /// <summary>
    /// Same corner method as MeshBounds, but each box comes from the collider's centre and size in
    /// its local space. Transform scale therefore reaches it through localToWorldMatrix. Every
    /// entry must be a live collider.
    /// </summary>
    public static Bounds ColliderBounds(BoxCollider[] _colliders, Matrix4x4 _worldToLocalMatrix)
    {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        for(int colliderIndex = 0; colliderIndex < _colliders.Length; colliderIndex++)
        {
            Matrix4x4 transform = _worldToLocalMatrix * _colliders[colliderIndex].transform.localToWorldMatrix;

            BoxCollider collider = _colliders[colliderIndex];
            // Bounds takes the full size, so min = center - size/2. For example, center (0,1,0)
            // and size (2,2,2) give min (-1,0,-1) and max (1,2,1).
            Bounds localBounds = new Bounds(collider.center, collider.size);
            Vector3[] localPoints = new Vector3[]{
                new Vector3(localBounds.min.x, localBounds.min.y, localBounds.min.z),
                new Vector3(localBounds.max.x, localBounds.min.y, localBounds.min.z),
                new Vector3(localBounds.max.x, localBounds.max.y, localBounds.min.z),
                new Vector3(localBounds.max.x, localBounds.max.y, localBounds.max.z),
                new Vector3(localBounds.min.x, localBounds.max.y, localBounds.max.z),
                new Vector3(localBounds.min.x, localBounds.min.y, localBounds.max.z),
                new Vector3(localBounds.max.x, localBounds.min.y, localBounds.max.z),
                new Vector3(localBounds.min.x, localBounds.max.y, localBounds.min.z)
            };
            Vector3[] worldPoints = new Vector3[]{transform.MultiplyPoint(localPoints[0]),
                transform.MultiplyPoint(localPoints[1]),
                transform.MultiplyPoint(localPoints[2]),
                transform.MultiplyPoint(localPoints[3]),
                transform.MultiplyPoint(localPoints[4]),
                transform.MultiplyPoint(localPoints[5]),
                transform.MultiplyPoint(localPoints[6]),
                transform.MultiplyPoint(localPoints[7])
            };
            for(int pointIndex = 0; pointIndex < worldPoints.Length; pointIndex++)
            {
                if(min.x > worldPoints[pointIndex].x) min.x = worldPoints[pointIndex].x;
                if(min.y > worldPoints[pointIndex].y) min.y = worldPoints[pointIndex].y;
                if(min.z > worldPoints[pointIndex].z) min.z = worldPoints[pointIndex].z;

                if(max.x < worldPoints[pointIndex].x) max.x = worldPoints[pointIndex].x;
                if(max.y < worldPoints[pointIndex].y) max.y = worldPoints[pointIndex].y;
                if(max.z < worldPoints[pointIndex].z) max.z = worldPoints[pointIndex].z;
            }
        }

        // Same midpoint-and-extent construction as MeshBounds.
        return new Bounds(Vector3.Lerp(min, max, 0.5f), max - min);
    }

    /// <summary>
    /// Returns a world-space box around the Renderers behind MeshFilters, or around Colliders, or
    /// both, on the object and its children, as _flags selects. _includeInactive also searches
    /// inactive children. With no flag set or nothing found, the result is a zero-size box at the
    /// origin.
    /// </summary>
    public static Bounds Bounds(this GameObject gameObject, EncapsulateFlags _flags, bool _includeInactive = false)
    {

        Vector3 centre = Vector3.zero;
        int count = 0;
        MeshFilter[] meshFilters = null;
        if((_flags & EncapsulateFlags.MeshFilters) != 0)
        {
            meshFilters = gameObject.GetComponentsInChildren<MeshFilter>(_includeInactive);
            for(int i = 0; i < meshFilters.Length; i++)
            {
                // A MeshFilter without a Renderer on the same object is skipped; the Renderer's world
                // bounds are used, not the mesh's local bounds.
                Renderer renderer = meshFilters[i].GetComponent<Renderer>();
                if(renderer == null)
                {
                    // Each filter without a renderer subtracts one here, and the whole array
                    // length is added below. For example, 5 filters with 2 missing renderers give
                    // -2 + 5 = 3, matching the three centres summed.
                    count--;
                    continue;
                }
                centre += renderer.bounds.center;
            }

            count += meshFilters.Length;
        }

        Collider[] colliders = null;
        if((_flags & EncapsulateFlags.Colliders) != 0)
        {
            colliders = gameObject.GetComponentsInChildren<Collider>(_includeInactive);
            for(int i = 0; i < colliders.Length; i++)
            {
                centre += colliders[i].bounds.center;
            }

            count += colliders.Length;
        }

        if(count > 0)
        {
            // The count guard avoids dividing by zero and leaves the centre at the origin when
            // nothing contributed.
            centre /= count;
        }

        // The average of the centres lies inside the combined boxes, so seeding here adds nothing
        // extra. A seed at the origin would instead pull the origin into the result, since
        // Encapsulate only grows the box.
        Bounds bounds = new Bounds(centre, Vector3.zero);

        if(meshFilters != null)
        {
            for(int i = 0; i < meshFilters.Length; i++)
            {
                // The renderer is looked up again because the first pass did not store it; filters
                // without one are skipped in both passes.
                Renderer renderer = meshFilters[i].GetComponent<Renderer>();
                if(renderer != null)
                {
                    bounds.Encapsulate(renderer.bounds);
                }
            }
        }

        if(colliders != null)
        {
            for(int i = 0; i < colliders.Length; i++)
            {
                bounds.Encapsulate(colliders[i].bounds);
            }
        }

        return bounds;
    }
}
