using UnityEngine;

/// <summary>
/// Marks that a mesh should be deformed and that it can be mapped to a spline.
/// </summary>
[ExecuteInEditMode]
public class DeformToSplineReference : MonoBehaviour
{
    /// <summary>
    /// Position of the repeatable zone (repeat zone) for that mesh on the z axis
    /// </summary>
    public float repeatMinZ = 0;
    /// <summary>
    /// Length of the repeatable zone (repeat zone) for that mesh on the z axis
    /// </summary>
    public float repeatLengthZ = 10;

    /// <summary>
    /// Wether the length of the repeatable zone (repeat zone) is automatically calculated.
    /// 
    /// This means that repeat_minZ and repeat_lengthZ are automatically calculated to be the size of the shared mesh's bounds.
    /// </summary>
    public bool autoCalculateRepeatBounds = true;

    /// <summary>
    /// Gets the mesh from that GameObject that will be deformed.
    /// </summary>
    /// <returns></returns>
    public Mesh GetSharedMesh()
    {
        // Returns null when there is no MeshFilter; every caller except the gizmo drawing checks
        // for that before using the mesh.
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter != null)
        {
            return meshFilter.sharedMesh;
        }

        return null;
    }

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
        if(autoCalculateRepeatBounds && GetSharedMesh() != null)
        {
            RecalculateAutoBounds();
        }
    }

    /// <summary>
    /// Update.
    /// </summary>
    private void Update()
    {
        // Runs every frame, including in edit mode, so edits to the mesh keep the repeat zone in
        // step with its bounds. While auto calculation is on, values typed into the inspector are
        // overwritten.
        if(autoCalculateRepeatBounds && GetSharedMesh() != null)
        {
            RecalculateAutoBounds();
        }
    }

    /// <summary>
    /// Recalculates the automatic bounds.
    /// </summary>
    void RecalculateAutoBounds()
    {
        Mesh mesh = GetSharedMesh();

        // Bounds are in mesh-local space. A mesh spanning z -5 to 5 gives repeatMinZ -5 and
        // repeatLengthZ 10.
        this.repeatMinZ = mesh.bounds.min.z;
        this.repeatLengthZ = mesh.bounds.size.z;
    }

    /// <summary>
    /// Draws the repeat zone in the Editor.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Vector3 widthV;
        Vector3 bottom1, bottom2, bottom3, bottom4;

        Mesh mesh = GetSharedMesh();
        float minX;
        float maxX;
        float minZ;
        float maxZ;

        bottom1 = new Vector3(0, mesh.bounds.min.y, 0);
        bottom2 = bottom3 = bottom4 = bottom1;

        // maxZ takes the zone start and minZ takes the zone end. The names are swapped, but only
        // the corner positions matter for the drawing.
        bottom3.z = maxZ = repeatMinZ;
        bottom4.z = maxZ;

        // Corners 1 and 2 lie at the far end of the zone, repeatMinZ + repeatLengthZ. With -5 and
        // 10 that end is at z 5.
        bottom1.z = bottom2.z = minZ = repeatMinZ + repeatLengthZ;

        minX = mesh.bounds.min.x;
        bottom1.x = bottom3.x = minX;

        maxX = mesh.bounds.max.x;
        bottom4.x = bottom2.x = maxX;

        {
            // Corners are built in mesh-local space and then moved to world space, so the box
            // follows the object's position, rotation and scale.
            bottom3 = transform.TransformPoint(bottom3);
            bottom4 = transform.TransformPoint(bottom4);
            bottom2 = transform.TransformPoint(bottom2);
            bottom1 = transform.TransformPoint(bottom1);

            Gizmos.DrawLine(bottom3, bottom4);
            Gizmos.DrawLine(bottom4, bottom2);
            Gizmos.DrawLine(bottom2, bottom1);
            Gizmos.DrawLine(bottom1, bottom3);

            // The box rises from the mesh's lowest y by the full mesh height, so it covers the
            // mesh vertically and shows the repeat zone along z.
            widthV = new Vector3(0, mesh.bounds.size.y, 0);

            Gizmos.DrawLine(bottom3, bottom3 + widthV);
            Gizmos.DrawLine(bottom4, bottom4 + widthV);
            Gizmos.DrawLine(bottom2, bottom2 + widthV);
            Gizmos.DrawLine(bottom1, bottom1 + widthV);

            Gizmos.DrawLine(bottom3 + widthV, bottom4 + widthV);
            Gizmos.DrawLine(bottom4 + widthV, bottom2 + widthV);
            Gizmos.DrawLine(bottom2 + widthV, bottom1 + widthV);
            Gizmos.DrawLine(bottom1 + widthV, bottom3 + widthV);
        }
    }

}
