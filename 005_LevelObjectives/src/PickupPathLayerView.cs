/*
 * Preview for a pickup path on a track layer. RefreshData computes each pickup's pose along the
 * local spline in the parent's space. BuildVisualisation fills a thin tube mesh for the path and
 * prepares a mesh visualiser from the pickup model prefab. DrawVisualisation and DrawGizmos then
 * draw the model at every stored pose and render the tube through the parent's matrix. The tube
 * material is created on first render and destroyed with the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickupPathLayerView : TrackObjectLayerView
{
    private Mesh pickupMesh;
    private MeshVisualiser modelVisualiser;
    private Material tubeMaterial;

    [HideInInspector]
    public List<Vector3> targetLayerPos;
    [HideInInspector]
    public List<Quaternion> targetLayerRot;

    /// <summary>
    /// Assumes the view's data is a PickupPathData; the cast throws otherwise.
    /// </summary>
    public PickupPathData pathData { get { return (PickupPathData)data; } }

    // --------------------------------------
    // TrackObjectLayerView
    // --------------------------------------
    protected override string GetTrackObjectTypeName()
    {
        return pathData.skyPickup ? "SkyPickupPath" : "PickupPath";
    }

    public override System.Type GetExpectedModelType()
    {
        return null;
    }

    public override System.Type GetExpectedCollisionType()
    {
        return null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The material is made with HideAndDontSave, which Unity does not unload on its own, so it
        // is destroyed here.
        if (tubeMaterial != null)
        {
            DestroyImmediate(tubeMaterial);
            tubeMaterial = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }

    public override void Update()
    {
        base.Update();
    }

    // --------------------------------------
    // Visualisation Interface
    // --------------------------------------
    protected override void RefreshData()
    {
        base.RefreshData();

        // Poses are only recomputed when both a parent and a local spline exist; otherwise the
        // previous lists are kept.
        if (parent != null && FindCachedLocalSpline() != null)
        {
            CalculateTargetPickupPosition(transform, FindCachedLocalSpline(), parent.transform.localToWorldMatrix);
        }
    }

    /// <summary>
    /// Walks spline distance from layerSplineDist in steps of spacing, including the end, clipped
    /// to the spline's length. With layerSplineDist 20, zoneLength 10 and spacing 4 it samples 20,
    /// 24 and 28: three poses, the same count GetPickupCount gives. A zone running past the spline
    /// end yields fewer.
    /// </summary>
    private void CalculateTargetPickupPosition(Transform trackObjTransform, ICurvyBaked spline, Matrix4x4 localToWorld)
    {
        targetLayerPos = new List<Vector3>();
        targetLayerRot = new List<Quaternion>();

        float startDist = pathData.layerSplineDist;
        float endDist = Mathf.Min(spline.Length, startDist + pathData.zoneLength);

        float totalDist = 0;

        Vector3 currentPickupPos = Vector3.zero;

        while (startDist <= endDist)
        {
            // Distance is converted to the spline's TF parameter, which InterpolateFast and
            // GetOrientationFast take.
            float trueDist = spline.DistanceToTF(startDist);

            currentPickupPos = spline.InterpolateFast(trueDist);
            // The point goes from spline-local to world through the given matrix, then into the
            // parent's local space, which DrawVisualisation later multiplies back out.
            currentPickupPos = localToWorld.MultiplyPoint(currentPickupPos);                                    
            currentPickupPos = parent.transform.InverseTransformPoint(currentPickupPos);

            // Rotation is brought into the same parent space: the parent rotation is undone, then
            // the spline-to-world rotation and the spline's own orientation are applied.
            Quaternion currentPickupRotation = Quaternion.Inverse(parent.transform.rotation) * Matrix44_GetRotation.GetRotation(localToWorld) * spline.GetOrientationFast(trueDist);

            Vector3 offsetPosition;
            Quaternion offsetRotation;
            pathData.GetPickupSplineOffset(totalDist, out offsetPosition, out offsetRotation);

            // The offset is turned by the spline frame before being added, so it is measured in
            // the spline's local frame at that point.
            Vector3 finalPickupPos = currentPickupPos + (currentPickupRotation * offsetPosition);

            targetLayerPos.Add( finalPickupPos );
            targetLayerRot.Add( currentPickupRotation * offsetRotation );

            totalDist += pathData.spacing;
            startDist += pathData.spacing;

            // Without this, a zero or negative spacing would never advance startDist and the loop
            // would not end; below MinSpacing only the first pose is kept.
            if (pathData.spacing < PickupPathData.MinSpacing)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Reports the first pickup's pose: the offset at distance 0 carried into world space by this
    /// view's transform, with unit scale.
    /// </summary>
    public override void GetObjectPosition(out Vector3 pos, out Quaternion rot, out Vector3 scale)
    {
        pathData.GetPickupSplineOffset(0, out pos, out rot);

        pos = transform.localToWorldMatrix.MultiplyPoint(pos);
        rot = Matrix44_GetRotation.GetRotation(transform.localToWorldMatrix) * rot;
        scale = Vector3.one;
    }

    public override void DestroyVisualisation()
    {
        base.DestroyVisualisation();

        if (pickupMesh != null)
        {
            // The mesh is cleared rather than destroyed so BuildVisualisation can refill it.
            pickupMesh.Clear();
        }

        if (modelVisualiser != null)
        {
            modelVisualiser.DestroyMeshes();
        }
    }

    public override void BuildVisualisation()
    {
        ICurvyBaked localSpline = FindCachedLocalSpline();

        if (localSpline == null || parent == null)
        {
            return;
        }

        // Bounds are converted to TF here; ConstructPickupMesh turns them back into distances for
        // the offset curves.
        float startDist = localSpline.DistanceToTF(pathData.layerSplineDist);
        float endDist = localSpline.DistanceToTF(pathData.layerSplineDist + pathData.zoneLength);

        if (pickupMesh == null)
        {
            pickupMesh = new Mesh();
        }

        // Both tubes are appended into the same mesh. This one follows the offset pickup line with
        // 5 segments per unit of zone length rounded up; the next follows the bare spline with 2,
        // so zoneLength 9.5 gives 50 and 20 segments. Because construction appends to existing
        // contents, the mesh must be cleared by DestroyVisualisation before a rebuild or the tubes
        // pile up.
        ConstructPickupMesh(pickupMesh, localSpline, parent.transform.localToWorldMatrix, startDist, endDist, Mathf.CeilToInt(pathData.zoneLength) * 5, 0.05f, true);
        ConstructPickupMesh(pickupMesh, localSpline, parent.transform.localToWorldMatrix, startDist, endDist, Mathf.CeilToInt(pathData.zoneLength) * 2, 0.05f, false);

        GameObject pickupModelPrefab = GetModelPrefab();
        if (pickupModelPrefab != null)
        {
            if (modelVisualiser == null)
            {
                modelVisualiser = new MeshVisualiser();
            }

            modelVisualiser.BuildGameObject(pickupModelPrefab, pickupModelPrefab.transform.worldToLocalMatrix);
        }
    }

    protected override void DrawVisualisation()
    {
        base.DrawVisualisation();

        if (targetLayerPos == null || parent == null)
        {
            return;
        }

        if (modelVisualiser != null)
        {
            for (int i = 0; i < targetLayerPos.Count; i++)
            {
                // Stored poses are in parent space, so each is multiplied by the parent's
                // local-to-world matrix.
                Matrix4x4 transform = parent.transform.localToWorldMatrix * Matrix4x4.TRS(targetLayerPos[i], targetLayerRot[i], Vector3.one);
                modelVisualiser.DrawMeshes(transform);
            }
        }

        // Render the tube mesh preview
        if (pickupMesh != null)
        {
            RenderMesh(pickupMesh, parent.transform.localToWorldMatrix);
        }
    }

    protected override void DrawGizmos(bool isSelected)
    {
        base.DrawGizmos(isSelected);

        if (modelVisualiser == null || parent == null)
        {
            return;
        }

        for (int i = 0; i < targetLayerPos.Count; i++)
        {
            Matrix4x4 transform = parent.transform.localToWorldMatrix * Matrix4x4.TRS(targetLayerPos[i], targetLayerRot[i], Vector3.one);
            modelVisualiser.DrawGizmos(transform);
        }
    }

    /// <summary>
    /// Draws each submesh with the lazily made material; ConstructPickupMesh only ever fills
    /// submesh 0.
    /// </summary>
    private void RenderMesh(Mesh mesh, Matrix4x4 localToWorldMatrix)
    {
        if (tubeMaterial == null)
        {
            tubeMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
            tubeMaterial.hideFlags = HideFlags.HideAndDontSave;
        }

        for (int i = 0; i < mesh.subMeshCount; i++)
        {
            Graphics.DrawMesh(mesh, localToWorldMatrix, tubeMaterial, 0, null, i);
        }
    }

    /// <summary>
    /// Builds a square tube of side radius, with corners at plus and minus radius/2, from segments
    /// + 1 rings spaced evenly in TF between startDist and endDist. Its vertices, normals and
    /// submesh 0 triangles are appended to what the mesh already holds. With useOffset, each ring
    /// is shifted by the pickup offset at its distance from the row start. A segment count of 0
    /// adds nothing.
    /// </summary>
    private void ConstructPickupMesh(Mesh mesh, ICurvyBaked spline, Matrix4x4 localToWorld, float startDist, float endDist, int segments, float radius, bool useOffset)
    {        
        if(segments == 0)
        {
            return;
        }

        List<Vector3> vertexList = new List<Vector3>();
        List<int> triangleList = new List<int>();
        int[] lastVertIndices = null;

        List<Vector3> normalList = new List<Vector3>();

        vertexList.AddRange(mesh.vertices);
        normalList.AddRange(mesh.normals);

        // Existing triangles are read only when the mesh has vertices, so a cleared mesh starts
        // empty.
        if (mesh.vertexCount > 0)
        {
            triangleList.AddRange(mesh.GetTriangles(0));
        }

        Vector3[] crossSection = new Vector3[]
        {
            new Vector3(-radius/2,-radius/2,0),
            new Vector3(-radius/2, radius/2,0),
            new Vector3(radius/2, radius/2,0),
            new Vector3(radius/2, -radius/2,0),
        };

        float startingDist = spline.TFToDistance(startDist);

        for (int i = 0; i <= segments; i++)
        {
            // t is spaced linearly in TF, not in distance: with 50 segments, ring 25 sits halfway
            // between the TF bounds.
            float t = ((endDist - startDist) * ((float)i / (float)segments)) + startDist;
            float currentDist = spline.TFToDistance(t);

            // Each cross section is transformed directly to keep the mesh as a single object
            Vector3 currentPos = (parent.transform.worldToLocalMatrix * localToWorld).MultiplyPoint(spline.InterpolateFast(t));
            Quaternion currentRotation = Matrix44_GetRotation.GetRotation(parent.transform.worldToLocalMatrix) * Matrix44_GetRotation.GetRotation(localToWorld) * spline.GetOrientationFast(t);

            Vector3 offsetPos;
            Quaternion offsetRot;
            if (useOffset)
            {
                pathData.GetPickupSplineOffset(currentDist - startingDist, out offsetPos, out offsetRot);
            }
            else
            {
                offsetPos = Vector3.zero;
                offsetRot = Quaternion.identity;
            }
            

            Vector3[] crossSectionPoint = new Vector3[4];
            int[] currentVerts = new int[4];

            for (int j = 0; j < 4; j++)
            {
                // The offset is added to each corner before rotation, moving the whole square
                // within the spline frame.
                crossSectionPoint[j] = currentPos + (currentRotation * (crossSection[j] + offsetPos));
                currentVerts[j] = vertexList.Count;
                vertexList.Add(crossSectionPoint[j]);
                normalList.Add(new Vector3(0.0f,0.0f,1.0f));
            }
                        
            // Each ring gets two triangles across its square.
            triangleList.Add(currentVerts[2]);
            triangleList.Add(currentVerts[1]);
            triangleList.Add(currentVerts[0]);
            triangleList.Add(currentVerts[0]);
            triangleList.Add(currentVerts[3]);
            triangleList.Add(currentVerts[2]);
                      
            // From the second ring on, each of the square's four sides is joined to the previous
            // ring by a quad of two triangles.
            if (lastVertIndices != null)
            {
                triangleList.Add(currentVerts[1]);
                triangleList.Add(lastVertIndices[1]);
                triangleList.Add(lastVertIndices[0]);
                triangleList.Add(currentVerts[0]);
                triangleList.Add(currentVerts[1]);
                triangleList.Add(lastVertIndices[0]);

                triangleList.Add(currentVerts[2]);
                triangleList.Add(lastVertIndices[3]);
                triangleList.Add(lastVertIndices[2]);
                triangleList.Add(currentVerts[2]);
                triangleList.Add(currentVerts[3]);
                triangleList.Add(lastVertIndices[3]);
                
                triangleList.Add(currentVerts[1]);
                triangleList.Add(lastVertIndices[2]);
                triangleList.Add(lastVertIndices[1]);
                triangleList.Add(currentVerts[1]);
                triangleList.Add(currentVerts[2]);
                triangleList.Add(lastVertIndices[2]);
                                
                triangleList.Add(currentVerts[0]);
                triangleList.Add(lastVertIndices[0]);
                triangleList.Add(lastVertIndices[3]);
                triangleList.Add(currentVerts[3]);
                triangleList.Add(currentVerts[0]);
                triangleList.Add(lastVertIndices[3]);
            }

            lastVertIndices = currentVerts;
        }
        
        // Vertices are assigned before triangles because Unity rejects triangle indices beyond the
        // current vertex count.
        mesh.vertices = vertexList.ToArray();
        mesh.SetTriangles(triangleList.ToArray(), 0);
        
        mesh.normals = normalList.ToArray();
        // Normals are then recomputed from the triangles, so the placeholder +z normals only keep
        // the normal array the same length as the vertices.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
}
