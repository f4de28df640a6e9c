/*
 * Bends meshes and copies of objects along a baked spline (ICurvyBaked), and fits splines onto
 * other splines. The MonoBehaviour part holds settings: assigning the spline property subscribes
 * to that spline's OnRefresh event, and OnDrawGizmos draws the spline as line segments. DeformMesh
 * works out a copy count and stretch factor with CalculateScaleAndIterations. It then turns each
 * source vertex's z into a distance along the spline, samples the position and orientation there,
 * and places the vertex's x/y in that frame, tiling the mesh once per copy.
 * DeformSplineEqualPoints and the DeformSplineToSpline overloads sample a spline at evenly spaced
 * or per-control-point TF values and write offset positions and rotations into control points or
 * new baked splines. The Interpolate and GetOrientationFast helpers snap to the first or last
 * control point when TF is within 0.001 of either end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// Makes this component's Unity callbacks run in edit mode as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class DeformToSpline : MonoBehaviour
{
    /// <summary>
    /// While true, every refresh of the assigned spline sets rebuild through OnSplineRefreshed.
    /// </summary>
    public bool autoRebuild;

    public bool rebuild;

    /// <summary>
    /// The field is serialized but hidden in the Inspector, so code assigns it through the spline
    /// property, which keeps the OnRefresh subscription in step with the stored value.
    /// </summary>
    [SerializeField, HideInInspector]
    private CurvySpline _spline;
    /// <summary>
    /// Picks how CalculateScaleAndIterations fits a reference length onto a spline length: whole
    /// repeats that are then stretched, a single unscaled copy, a single copy stretched to fit, or
    /// truncated whole repeats that are not stretched.
    /// </summary>
    public enum Mode
    {
        RepeatAndScale, OnceNoScale, ScaleToFill, RepeatNoScale
    }

    public DeformToSplineReference referenceMesh;

    [Range(0f, 1f)]
    public float blendIntoNextCurveSize;

    public bool drawSpline;
    public bool addMeshCollider;
    public bool hideMesh;

    public Mode mode;

    public class PrefabRef
    {
        public GameObject obj;
        public float refSplineDistance;
        public Vector3 positionOffset;
        public Quaternion rotationOffset;
    }

    /// <summary>
    /// The setter unsubscribes from the old spline before storing the new one, so only the current
    /// spline can raise OnSplineRefreshed. Assigning the spline already held does nothing, so the
    /// handler is never attached twice.
    /// </summary>
    public CurvySpline spline
    {
        get { return _spline; }
        set
        {
            if (_spline != null && _spline != value)
            {
                _spline.OnRefresh -= OnSplineRefreshed;
            }

            if (_spline != value)
            {
                _spline = value;
                if (_spline != null)
                {
                    _spline.OnRefresh += OnSplineRefreshed;
                }
            }
        }
    }

    /// <summary>
    /// The argument is ignored. The handler only raises the rebuild flag, and only when autoRebuild
    /// is enabled.
    /// </summary>
    public void OnSplineRefreshed(CurvySplineBase a)
    {
        if (autoRebuild)
        {
            rebuild = true;
        }
    }

    /// <summary>
    /// Refreshes the spline on every gizmo pass, then samples Granularity + 1 points at TF i /
    /// Granularity and joins neighbours. For example, Granularity 4 samples TF 0, 0.25, 0.5, 0.75
    /// and 1, and draws 4 lines.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (drawSpline)
        {
            spline.RefreshImmediately(true, true);
            Vector3 start = Vector3.zero;
            for (int i = 0; i <= spline.Granularity; i++)
            {
                var tt = i / (float)spline.Granularity;
                Vector3 e = spline.Interpolate(tt);
                // The first sample only seeds start, because a segment needs two points.
                if (i > 0)
                {
                    Gizmos.DrawLine(start, e);
                }
                // Keeps this sample as the start point of the next segment.
                start.Set(e.x, e.y, e.z);
            }
        }
    }

    /// <summary>
    /// Passes a null source mesh so that DeformMesh skips mesh building and only instantiates the
    /// objects. In DeformMesh, the values passed as sourceSplineLength and targetSplineLength are
    /// subtracted from each object's x and y.
    /// </summary>
    public static void DuplicateObjectsAlong(Transform parent, Mode mode, ICurvyBaked bs,
        IEnumerable<GameObject> objects, float sourceSplineLength, float targetSplineLength,
        float targetMeshMinX, float length, float offset = 0f, float scale = 1f)
    {
        DeformMesh(null, parent, mode, bs, null, false, sourceSplineLength, targetSplineLength, targetMeshMinX, length, offset, scale, objects);
    }

    /// <summary>
    /// Splits splineLength into copies of refSplineLength. Every branch assigns both out values,
    /// and no branch except default returns fewer than one iteration.
    /// </summary>
    public static void CalculateScaleAndIterations(Mode mode, float splineLength, float refSplineLength, out float scale, out int iterations)
    {
        switch (mode)
        {
            case Mode.OnceNoScale:
                scale = 1f;
                iterations = 1;
                break;
            case Mode.RepeatNoScale:
                // The cast truncates: 25 / 10 gives 2 copies at scale 1, leaving 5 units
                // uncovered. A spline shorter than one reference length still gets one copy.
                iterations = (int)(splineLength / refSplineLength);
                if (iterations == 0)
                {
                    iterations = 1;
                }
                scale = 1f;
                break;
            case Mode.ScaleToFill:
                // A single copy is stretched to the full length. For example, 25 / 10 gives scale
                // 2.5.
                scale = splineLength / refSplineLength;
                iterations = 1;
                break;
            case Mode.RepeatAndScale:
                // Mathf.RoundToInt sends an exact .5 to the even number, so 25 / 10 = 2.5 gives 2
                // copies, and 35 / 10 = 3.5 gives 4.
                iterations = Mathf.RoundToInt(splineLength / refSplineLength);
                if (iterations == 0)
                {
                    iterations = 1;
                }
                var oldlen = iterations * refSplineLength;

                //between (-1/2) and (1/2)
                var diffLen = splineLength - oldlen;
                // Spreads the leftover length over the copies, so iterations * refSplineLength *
                // scale always equals splineLength. For example, 25 and 10 give 2 copies, oldlen
                // 20, diffLen 5, and scale 1 + 5 / 10 / 2 = 1.25, so 2 * 10 * 1.25 = 25. This also
                // holds when iterations is forced to 1.
                scale = 1f + diffLen / refSplineLength / iterations;
                break;
            // A value outside the enum gives 0 iterations, so loops driven by the count do not
            // run.
            default:
                scale = 0;
                iterations = 0;
                break;
        }
    }

    /// <summary>
    /// Distance e is (sourceLeft + e * scale) * offset, and it is turned into a TF at
    /// targetSplineLength plus that distance. For example, sourceLeft 1, scale 2, offset 3 and
    /// count 3 give distances 3, 9 and 15. With targetMeshMaxX 10 the result holds only the first
    /// two TFs.
    /// </summary>
    public static List<float> DuplicatedObjectTFValues(float sourceLeft, ICurvyBaked targetSpline, float targetSplineLength, float targetMeshMaxX, float offset, int count, float scale)
    {
        var result = new List<float>(count);

        for (int e = 0; e < count; e++)
        {
            var inputPosDistance = (sourceLeft + e * scale) * offset;
            // Stops at the first distance past targetMeshMaxX, so the list can be shorter than
            // count and never holds a later, in-range value.
            if (inputPosDistance > targetMeshMaxX)
            {
                return result;
            }
            var tf = targetSpline.DistanceToTF(targetSplineLength + inputPosDistance);
            result.Add(tf);
        }
        return result;
    }

    /// <summary>
    /// Mesh and objects are both laid along bs starting at TF offset, over the stretch from TF
    /// offset to offset + scale. length is the reference length of one copy along z. The mesh
    /// branch runs only when a source mesh is given, and the objects branch runs only when objects
    /// is non-null.
    /// </summary>
    public static void DeformMesh(Transform parentForMesh, Transform parentForObjects, Mode mode, ICurvyBaked bs,
        MeshFilter sourceMesh, bool preserveSourceMesh, float sourceSplineLength, float targetSplineLength,
        float targetMeshX, float length, float offset = 0f, float scale = 1f, IEnumerable<GameObject> objects = null)
    {
        Mesh sourceSharedMesh = null;
        Matrix4x4 ltwm = Matrix4x4.identity;
        MeshRenderer smr = null;
        MeshCollider bmc = null;
        // With no source mesh, sourceSharedMesh stays null and the whole mesh-building block below
        // is skipped.
        if (sourceMesh != null)
        {
            bmc = sourceMesh.GetComponent<MeshCollider>();

            sourceSharedMesh = sourceMesh.sharedMesh;
            // The source's local-to-world matrix is applied to every vertex, so the source
            // object's position, rotation and scale are baked into the deformed shape.
            ltwm = sourceMesh.transform.localToWorldMatrix;
            smr = sourceMesh.GetComponent<MeshRenderer>();
        }

        // The new mesh object is later placed at this spline point, and every vertex is stored
        // relative to it.
        var parentForPos = bs.Interpolate(offset);
        float refOffsetDistance = bs.TFToDistance(offset);
        // This is the spline distance covered between TF offset and TF offset + scale. For
        // example, offset 0.2 and scale 0.5 measure the stretch from TF 0.2 to TF 0.7, which is
        // then split into copies of length.
        var targetAlongD = bs.TFToDistance(offset + scale) - refOffsetDistance;

        float deformScale;
        int iterations;
        CalculateScaleAndIterations(mode, targetAlongD, length, out deformScale, out iterations);

        if (sourceSharedMesh != null)
        {
            float minX;
            float minY;
            float minZ;
            float maxX;
            float maxY;
            float maxZ;
            minX = minY = minZ = maxX = maxY = maxZ = 0;

            // Each set bit marks a vertex channel that the source mesh has. A channel is written
            // only when its bit is set, because output arrays for absent channels have length
            // zero.
            int vertexFlags = 0b0000000;
            vertexFlags |= sourceSharedMesh.normals.Length > 0 ? 0b0000010 : 0;
            vertexFlags |= sourceSharedMesh.uv.Length > 0 ? 0b0000100 : 0;
            vertexFlags |= sourceSharedMesh.uv2.Length > 0 ? 0b0010000 : 0;
            vertexFlags |= sourceSharedMesh.uv2.Length > 0 ? 0b0100000 : 0;
            vertexFlags |= sourceSharedMesh.tangents.Length > 0 ? 0b0001000 : 0;
            vertexFlags |= sourceSharedMesh.colors.Length > 0 ? 0b1000000 : 0;
            vertexFlags |= sourceSharedMesh.colors32.Length > 0 ? 0b10000000 : 0;
            vertexFlags |= sourceSharedMesh.bindposes.Length > 0 ? 0b100000000 : 0;

            // Each output array holds iterations consecutive blocks, one per copy. Copy i of
            // source vertex j lands at j + i * vertexCount.
            Vector3[] finalVertsource = new Vector3[sourceSharedMesh.vertexCount * iterations];
            Vector3[] finalNormals = new Vector3[sourceSharedMesh.normals.Length * iterations];
            Vector2[] finalUV = new Vector2[sourceSharedMesh.uv.Length * iterations];
            Vector4[] finalTangent = new Vector4[sourceSharedMesh.tangents.Length * iterations];
            Vector2[] finalUV2 = new Vector2[sourceSharedMesh.uv2.Length * iterations];
            Vector2[] finalUV4 = new Vector2[sourceSharedMesh.uv2.Length * iterations];
            Color[] finalColors = new Color[sourceSharedMesh.colors.Length * iterations];
            Color32[] finalColors32 = new Color32[sourceSharedMesh.colors32.Length * iterations];
            Matrix4x4[] finalBindPoses = new Matrix4x4[sourceSharedMesh.bindposes.Length * iterations];

            Vector3[] vertices = sourceSharedMesh.vertices;
            Vector3[] normals = sourceSharedMesh.normals;
            Vector2[] uvs = sourceSharedMesh.uv;
            Vector4[] tangents = sourceSharedMesh.tangents;
            Vector2[] uv2s = sourceSharedMesh.uv2;
            Vector2[] uv4s = sourceSharedMesh.uv2;
            Color[] cols = sourceSharedMesh.colors;
            Color32[] cols32 = sourceSharedMesh.colors32;
            Matrix4x4[] bindposes = sourceSharedMesh.bindposes;

            // A TF within 0.001 of either end snaps to the first or last control point's position
            // and rotation instead of being interpolated.
            const float threshold = 0.001f;

            // Caches the previous vertex's spline sample. Starting at positive infinity means the
            // first vertex always computes a fresh sample.
            var lastglobalPositionWithoutOffset = float.PositiveInfinity;
            var lastGlobalTF = 0f;
            var lastSplinePos = Vector3.zero;
            var lastOrientation = Quaternion.identity;
            var hits = 0;
            // Run for all meshes
            Vector3 vertN;
            Quaternion normalMatrix;
            for (int i = 0; i < iterations; i++)
            {
                for (int j = 0; j < sourceSharedMesh.vertexCount; j++)
                {
                    Vector3 vl = ltwm.MultiplyPoint(vertices[j]);//vertice post rotation/position

                    // Measures z from targetMeshX, shifts it by one reference length per copy,
                    // then stretches it. For example, z 3, targetMeshX 0, length 10, copy 1 and
                    // deformScale 1.25 give (3 + 10) * 1.25 = 16.25 past refOffsetDistance.
                    var localOffsetX = (vl.z - targetMeshX + i * length) * deformScale;
                    // x and y become the cross-section offset around the spline. z is dropped
                    // because it has already been turned into a distance along the spline.
                    var vertexLocalPosition = new Vector3(vl.x - sourceSplineLength, vl.y - targetSplineLength, 0);

                    var globalPositionWithoutOffset = refOffsetDistance + localOffsetX;
                    float globalTF;
                    // Only the directly preceding vertex is compared, so the cache is reused only
                    // for runs of consecutive vertices with the same distance.
                    if (globalPositionWithoutOffset != lastglobalPositionWithoutOffset)
                    {
                        var tt = bs.DistanceToTF(refOffsetDistance + localOffsetX);
                        if (tt <= threshold)
                        {
                            vertN = bs.GetControlPointPos(0);
                            normalMatrix = bs.GetControlPointRot(0);
                        }
                        else if (tt >= (1 - threshold))
                        {
                            vertN = bs.GetControlPointPos(bs.ControlPointCount - 1);
                            normalMatrix = bs.GetControlPointRot(bs.ControlPointCount - 1);
                        }
                        else
                        {
                            vertN = bs.Interpolate(tt);
                            normalMatrix = bs.GetOrientationFast(tt);
                        }
                        lastglobalPositionWithoutOffset = globalPositionWithoutOffset;
                        lastGlobalTF = tt;
                        lastSplinePos = vertN;
                        lastOrientation = normalMatrix;
                    }
                    else
                    {
                        globalTF = lastGlobalTF;
                        vertN = lastSplinePos;
                        normalMatrix = lastOrientation;
                        hits++;
                    }

                    // This is the slot of copy i of vertex j. Triangle indices below are shifted
                    // by the same vertexCount per copy.
                    int rfv = j + i * vertices.Length;
                    // Rotates the cross-section offset into the spline's frame, moves it to the
                    // spline point, and makes it relative to parentForPos, where the new object is
                    // placed.
                    finalVertsource[rfv] = (normalMatrix * vertexLocalPosition) + vertN - parentForPos;

                    // The min and max start at zero rather than at the first vertex, so the
                    // resulting bounds always contain the object's local origin.
                    minX = finalVertsource[rfv].x < minX ? finalVertsource[rfv].x : minX;
                    minY = finalVertsource[rfv].y < minY ? finalVertsource[rfv].y : minY;
                    minZ = finalVertsource[rfv].z < minZ ? finalVertsource[rfv].z : minZ;

                    maxX = finalVertsource[rfv].x > maxX ? finalVertsource[rfv].x : maxX;
                    maxY = finalVertsource[rfv].y > maxY ? finalVertsource[rfv].y : maxY;
                    maxZ = finalVertsource[rfv].z > maxZ ? finalVertsource[rfv].z : maxZ;

                    if ((vertexFlags & 0b0000010) > 0)
                    {
                        // Normals turn with the same orientation as the positions, so shading
                        // follows the bend.
                        finalNormals[rfv] = normalMatrix * normals[j];
                    }

                    if ((vertexFlags & 0b0000100) > 0)
                    {
                        finalUV[rfv] = uvs[j];
                    }

                    if ((vertexFlags & 0b0001000) > 0)
                    {
                        finalTangent[rfv] = tangents[j];
                    }

                    if ((vertexFlags & 0b0010000) > 0)
                    {
                        finalUV2[rfv] = uv2s[j];
                    }

                    if (vertexFlags > 0b0010000)//Apply option if more channels are active
                    {
                        if ((vertexFlags & 0b0100000) > 0)
                        {
                            finalUV4[rfv] = uv4s[j];
                        }

                        if ((vertexFlags & 0b1000000) > 0)
                        {
                            finalColors[rfv] = cols[j];
                        }

                        if ((vertexFlags & 0b10000000) > 0)
                        {
                            finalColors32[rfv] = cols32[j];
                        }

                        if ((vertexFlags & 0b100000000) > 0)
                        {
                            // Bind poses are per mesh, not per vertex, so they are copied once per
                            // copy (on its first vertex) into block i.
                            if (j == 0)
                            {
                                Array.Copy(bindposes, 0, finalBindPoses, i * bindposes.Length, bindposes.Length);
                            }
                        }
                    }
                }
            }

            Mesh newMesh = new Mesh
            {
                name = sourceMesh.name + "New" + sourceSharedMesh.name,
                vertices = finalVertsource,
                normals = finalNormals,
                uv = finalUV,
                tangents = finalTangent,
                uv2 = finalUV2,
                colors = finalColors,
                colors32 = finalColors32,
                bindposes = finalBindPoses
            };
            newMesh.uv2 = finalUV4;
            Vector3 minV = new Vector3(minX, minY, minZ);
            Vector3 maxV = new Vector3(maxX, maxY, maxZ);
            // Bounds take the centre min + (max - min) / 2 and the size max - min from the
            // accumulated extremes.
            newMesh.bounds = new Bounds(((maxV - minV) * 0.5f) + minV, maxV - minV);

            // Every copy reuses the source triangles, shifted by vertexCount times the copy
            // number. For example, with 8 vertices, index 5 in copy 2 becomes 21.
            var subMeshLengths = sourceSharedMesh.vertices.Length;

            for (int b = 0; b < sourceSharedMesh.subMeshCount; b++)
            {

                int[] triangles = sourceSharedMesh.GetTriangles(b);
                var tlen = triangles.Length;
                int[] newTriangles = new int[tlen * iterations];
                for (int i = 0; i < iterations; i++)
                {
                    for (int j = 0; j < tlen; j++)
                    {
                        newTriangles[j + (i * tlen)] = triangles[j] + (i * subMeshLengths);
                    }
                }
                newMesh.SetTriangles(newTriangles, b);
            }

            // The renderer settings are carried over only when preserveSourceMesh is false.
            // Otherwise null is passed and the new object gets no MeshRenderer. Collider settings
            // are copied whenever the source has a MeshCollider.
            var newMeshFilter = CreateMeshFilterForMesh(newMesh, !preserveSourceMesh ? smr : null, bmc);

            // The renderer sits on the same GameObject as sourceMesh, so both branches take the
            // source object's name.
            if (smr != null)
            {
                newMeshFilter.name = smr.name;
            }
            else
            {
                newMeshFilter.name = sourceMesh.name;
            }

            newMeshFilter.tag = sourceMesh.gameObject.tag;
            newMeshFilter.gameObject.layer = sourceMesh.gameObject.layer;
            // The parent is set first. Then position is assigned in world space, so the object
            // ends up exactly at the spline point the vertices are measured from.
            newMeshFilter.transform.parent = parentForMesh;
            newMeshFilter.transform.position = parentForPos;
        }

        // Each object is instantiated once per copy, spaced like the mesh copies, using its world
        // position in place of transformed vertices.
        if (objects != null)
        {
            foreach (var @object in objects)
            {
                // Run for all instances of the mesh, so we can use same mesh on different positions on the spline
                for (int i = 0; i < iterations; i++)
                {
                    var vl = @object.transform.position;
                    var localOffsetX = (vl.z - targetMeshX + i * length) * deformScale;
                    // Skip objects not on the spline...
                    if (localOffsetX + refOffsetDistance > bs.Length) continue;

                    var tt = bs.DistanceToTF(refOffsetDistance + localOffsetX);

                    var vertexLocalPosition = new Vector3(@object.transform.position.x - sourceSplineLength, @object.transform.position.y - targetSplineLength, 0);

                    // The helper versions snap TF values within 0.001 of either end to the end
                    // control points.
                    var splinePos = Interpolate(bs, tt);
                    var normalMatrix = GetOrientationFast(bs, tt);

                    var inst = GameObject.Instantiate(@object);
                    var t = inst.transform;
                    // The cross-section offset is placed in the spline frame, and the instance's
                    // own rotation is composed under the spline orientation.
                    t.position = normalMatrix * vertexLocalPosition + splinePos;
                    t.rotation = normalMatrix * t.rotation;
                    // Setting Transform.parent keeps the world pose just assigned.
                    t.parent = parentForObjects;
                }
            }
        }
    }

    /// <summary>
    /// Matches the spline to bs's control point count, then spaces the points evenly in TF over the
    /// stretch of bs from refOffsetDistance to refOffsetDistance + sizeFactor. The spline's root
    /// takes bs's first control point pose.
    /// </summary>
    public static void DeformSplineEqualPoints(ICurvyBaked bs, CurvySpline spline, Vector2 offset, float refOffsetDistance = 0f, float sizeFactor = 1f, bool refreshImmediately = true)
    {
        if (bs.ControlPointCount > 0)
        {
            spline.Transform.position = bs.GetControlPointPos(0);
            spline.Transform.rotation = bs.GetControlPointRot(0);
        }
        // Points are removed from the end until the count matches, and then added until it
        // matches, so afterwards both counts are equal.
        while (spline.ControlPointCount > bs.ControlPointCount)
        {
            spline.Delete(spline.GetLastControlPoint());
        }
        while (spline.ControlPointCount < bs.ControlPointCount)
        {
            spline.Add();
        }

        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            // For example, 5 points with refOffsetDistance 0.2 and sizeFactor 0.5 get TF 0.2,
            // 0.325, 0.45, 0.575 and 0.7 on bs.
            var t1 = i / (float)(spline.ControlPointCount - 1);
            var t = refOffsetDistance + (sizeFactor * t1);
            Vector3 vertN = Interpolate(bs, t);
            Quaternion normalMatrix = GetOrientationFast(bs, t);

            var cp = spline.ControlPoints[i];
            // The offset is applied in the sampled frame, so (1, 0) moves each point one unit
            // along that point's local x.
            cp.Transform.position = vertN + (normalMatrix * new Vector3(offset.x, offset.y));
            cp.Transform.rotation = normalMatrix;
        }
        // Callers that make several edits can pass false and refresh once at the end.
        if (refreshImmediately)
        {
            spline.RefreshImmediately();
        }
    }

    /// <summary>
    /// Same sampling as DeformSplineEqualPoints, but the existing control points are kept as they
    /// are: their count and the spline's root transform stay unchanged.
    /// </summary>
    public static void DeformSplineToSpline(ICurvyBaked bs, CurvySpline spline, Vector2 offset, float refOffsetDistance = 0f, float sizeFactor = 1f, bool refreshImmediately = true)
    {
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            var t1 = i / (float)(spline.ControlPointCount - 1);
            var t = refOffsetDistance + (sizeFactor * t1);
            Vector3 vertN = Interpolate(bs, t);
            Quaternion normalMatrix = GetOrientationFast(bs, t);

            var cp = spline.ControlPoints[i].transform;
            cp.position = vertN + (normalMatrix * new Vector3(offset.x, offset.y));
            cp.rotation = normalMatrix;
        }
        if (refreshImmediately)
        {
            spline.RefreshImmediately();
        }
    }

    /// <summary>
    /// Samples spline, not bs, at bs.ControlPointCount evenly spaced TFs. bs only supplies the
    /// point count and, when newSplineN is -1, the granularity of the new baked spline.
    /// </summary>
    public static ICurvyBaked DeformSplineToSpline(ICurvyBaked spline, ICurvyBaked bs, Vector2 offset, float refOffsetDistance = 0f,
        float sizeFactor = 1f, int newSplineN = -1)
    {
        Vector3[] points = new Vector3[bs.ControlPointCount];
        Quaternion[] normals = new Quaternion[bs.ControlPointCount];
        for (int i = 0; i < bs.ControlPointCount; i++)
        {
            var t1 = i / (float)(bs.ControlPointCount - 1);
            var t = refOffsetDistance + (sizeFactor * t1);
            Vector3 vertN = Interpolate(spline, t);
            Quaternion normalMatrix = GetOrientationFast(spline, t);

            points[i] = vertN + (normalMatrix * new Vector3(offset.x, offset.y));
            normals[i] = normalMatrix;
        }

        if (newSplineN == -1)
        {
            return CurvyBakedFactory.Create(points, normals, bs.Granularity);
        }
        else
        {
            return CurvyBakedFactory.Create(points, normals, newSplineN);
        }
    }

    /// <summary>
    /// Like the overload above, but the number of samples and the granularity are passed directly
    /// instead of being read from a second spline.
    /// </summary>
    public static ICurvyBaked DeformSplineToSpline(ICurvyBaked spline, int points, int newSplineN, Vector2 offset, float refOffsetDistance = 0f, float sizeFactor = 1f)
    {
        Vector3[] posS = new Vector3[points];
        Quaternion[] rotS = new Quaternion[points];
        for (int i = 0; i < points; i++)
        {
            var t1 = i / (float)(points - 1);
            var t = refOffsetDistance + (sizeFactor * t1);
            Vector3 vertN = Interpolate(spline, t);
            Quaternion normalMatrix = GetOrientationFast(spline, t);

            posS[i] = vertN + (normalMatrix * new Vector3(offset.x, offset.y));
            rotS[i] = normalMatrix;
        }
        return CurvyBakedFactory.Create(posS, rotS, newSplineN);
    }

    /// <summary>
    /// Builds an offset copy of spline from its own control point count, sampled evenly over the
    /// full TF range 0 to 1.
    /// </summary>
    public static ICurvyBaked DeformSplineToSpline(ICurvyBaked spline, Vector2 offset, int newN = -1)
    {
        Vector3[] points = new Vector3[spline.ControlPointCount];
        Quaternion[] normals = new Quaternion[spline.ControlPointCount];
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            var t = i / (float)(spline.ControlPointCount - 1);
            Vector3 vertN = Interpolate(spline, t);
            Quaternion normalMatrix = GetOrientationFast(spline, t);

            points[i] = vertN + (normalMatrix * new Vector3(offset.x, offset.y));
            normals[i] = normalMatrix;
        }

        return CurvyBakedFactory.Create(points, normals, newN == -1 ? spline.Granularity : newN);
    }

    /// <summary>
    /// Moves each control point of b onto a, at the TF that point has on b, mapped through
    /// refOffsetDistance and sizeFactor. Spacing follows b's own layout rather than even steps.
    /// </summary>
    public static void DeformSplineToSpline(CurvySpline a, CurvySpline b, Vector2 offset, float refOffsetDistance = 0f, float sizeFactor = 1f, bool refreshImmediately = true)
    {
        // for every control point in B
        //  1. move spline point
        //  2. apply new rotation

        Vector3[] points = new Vector3[b.ControlPointCount];
        Quaternion[] normals = new Quaternion[b.ControlPointCount];
        for (int i = 0; i < b.ControlPointCount; i++)
        {
            var tt = b.ControlPoints[i];

            float t1;

            // The last control point is given TF 1 directly. Every other point uses the TF at its
            // local position 0.
            if (tt != b.GetLastControlPoint())
            {
                t1 = tt.LocalFToTF(0f);
            }
            else
            {
                t1 = 1f;
            }

            var t = refOffsetDistance + (sizeFactor * t1);
            Vector3 vertN = Interpolate(a, t);
            Quaternion normalMatrix = GetOrientationFast(a, t);

            points[i] = vertN + (normalMatrix * new Vector3(offset.x, offset.y));
            normals[i] = normalMatrix;
        }

        // All targets are computed before any control point moves, so every LocalFToTF read sees b
        // as it was on entry.
        for (int i = 0; i < b.ControlPointCount; i++)
        {
            b.ControlPoints[i].transform.position = points[i];
            b.ControlPoints[i].transform.rotation = normals[i];
        }

        if (refreshImmediately)
        {
            b.RefreshImmediately();
        }
    }

    /// <summary>
    /// A null source gives null, and an empty source gives an empty array, so a channel the mesh
    /// lacks stays absent. Otherwise element i is original[selection[i]].
    /// </summary>
    public T[] CopyArraySelection<T>(T[] original, int[] selection)
    {
        if (original == null) return null;
        if (original.Length == 0) return new T[0];
        T[] t = new T[selection.Length];
        for (int i = 0; i < selection.Length; i++)
        {
            t[i] = original[selection[i]];
        }
        return t;
    }

    /// <summary>
    /// Builds a standalone mesh from one submesh, with one new vertex for every entry in its index
    /// list, so shared vertices are duplicated.
    /// </summary>
    public Mesh ExtractSubMesh(Mesh original, int submeshIndex)
    {
        var indices = original.GetIndices(submeshIndex);
        var vertices = new Vector3[indices.Length];
        var minV = Vector3.zero;
        var maxV = Vector3.zero;

        var newIndices = new int[indices.Length];

        // Maps an original vertex index to a position in the new vertex array. When an index
        // repeats, the last occurrence wins. For example, indices [4, 7, 4] give oldIndices[4] = 2
        // and oldIndices[7] = 1.
        var oldIndices = new int[original.vertexCount];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = original.vertices[indices[i]];
            oldIndices[indices[i]] = i;
            if (i == 0)
            {
                minV = maxV = vertices[i];
            }
            else
            {
                minV = Vector3.Min(minV, vertices[i]);
                maxV = Vector3.Max(maxV, vertices[i]);
            }
            newIndices[i] = i;
        }

        // Rewrites the triangles into the new numbering. With the example above, triangle 4, 7, 4
        // becomes 2, 1, 2.
        var triangles = original.GetTriangles(submeshIndex);
        for (int i = 0; i < triangles.Length; ++i)
            triangles[i] = oldIndices[triangles[i]];

        Mesh newMesh = new Mesh();
        newMesh.bounds = new Bounds(((maxV - minV) * 0.5f) + minV, maxV - minV);
        newMesh.vertices = vertices;
        newMesh.SetIndices(newIndices, original.GetTopology(submeshIndex), 0);
        // SetTriangles replaces submesh 0's indices with the remapped triangle list.
        newMesh.SetTriangles(triangles, 0);
        newMesh.boneWeights = CopyArraySelection(original.boneWeights, indices);
        newMesh.colors = CopyArraySelection(original.colors, indices);
        newMesh.colors32 = CopyArraySelection(original.colors32, indices);
        newMesh.normals = CopyArraySelection(original.normals, indices);
        newMesh.tangents = CopyArraySelection(original.tangents, indices);
        newMesh.uv = CopyArraySelection(original.uv, indices);
        newMesh.uv2 = CopyArraySelection(original.uv2, indices);
        newMesh.uv2 = CopyArraySelection(original.uv2, indices);
        // Bind poses do not depend on vertices, so the whole array is copied unchanged.
        newMesh.bindposes = new Matrix4x4[original.bindposes.Length];
        original.bindposes.CopyTo(newMesh.bindposes, 0);

        return newMesh;
    }

    /// <summary>
    /// Creates a new GameObject that carries the mesh. A MeshCollider is added only when the source
    /// collider is a MeshCollider, and a MeshRenderer only when a source renderer is given.
    /// </summary>
    public static MeshFilter CreateMeshFilterForMesh(Mesh mesh, MeshRenderer smr, Collider bmc)
    {
        GameObject o = new GameObject();
        MeshFilter mf = o.AddComponent<MeshFilter>();
        var gameObjectActiveState = mf.gameObject.activeSelf;
        // The object is inactive while the mesh is assigned, and its previous active state is
        // restored afterwards.
        mf.gameObject.SetActive(false);
        mf.mesh = mesh;
        mf.gameObject.SetActive(gameObjectActiveState);
        // Gives the MeshDestroyer component a reference to the generated mesh.
        var meshDestroyer = o.AddComponent<MeshDestroyer>();
        meshDestroyer.meshToDestroy = mesh;

        if (bmc != null && bmc is MeshCollider)
        {
            var mesh_collider_ = (MeshCollider)bmc;
            var newMeshCollider = o.AddComponent<MeshCollider>();
            newMeshCollider.isTrigger = mesh_collider_.isTrigger;
            newMeshCollider.convex = mesh_collider_.convex;
            newMeshCollider.smoothSphereCollisions = mesh_collider_.smoothSphereCollisions;
        }

        MeshRenderer mr = null;
        // Shadow, light-probe and material settings come from the source renderer. The materials
        // are shared, not cloned.
        if (smr != null)
        {
            mr = o.AddComponent<MeshRenderer>();
            mr.castShadows = smr.castShadows;
            mr.receiveShadows = smr.receiveShadows;
            mr.useLightProbes = smr.useLightProbes;
            mr.sharedMaterials = smr.sharedMaterials;
        }

        return mf;

    }

    /// <summary>
    /// TF at or below 0.001 returns the first control point's position, and TF at or above 0.999
    /// returns the last one's. For example, 0.9995 returns the last control point exactly.
    /// </summary>
    public static Vector3 Interpolate(CurvySpline sp, float tt)
    {
        Vector3 splinePos;
        if (tt <= 0.001f)
        {
            splinePos = sp.GetFirstControlPoint().transform.position;
        }
        else if (tt >= 0.999f)
        {
            splinePos = sp.GetLastControlPoint().Position;
        }
        else
        {
            splinePos = sp.Interpolate(tt);
        }
        return splinePos;
    }

    /// <summary>
    /// Same end snapping as above, for baked splines, using the first and last control point
    /// positions.
    /// </summary>
    public static Vector3 Interpolate(ICurvyBaked sp, float tt)
    {
        Vector3 splinePos;
        if (tt <= 0.001f)
        {
            splinePos = sp.GetFirstControlPointPos();
        }
        else if (tt >= 0.999f)
        {
            splinePos = sp.GetLastControlPointPos();
        }
        else
        {
            splinePos = sp.Interpolate(tt);
        }
        return splinePos;
    }

    /// <summary>
    /// Orientation counterpart of Interpolate: the same 0.001 and 0.999 cut-offs select the first
    /// or last control point's rotation.
    /// </summary>
    public static Quaternion GetOrientationFast(CurvySpline sp, float tt)
    {
        Quaternion normalMatrix;
        if (tt <= 0.001f)
        {
            normalMatrix = sp.GetFirstControlPoint().transform.rotation;
        }
        else if (tt >= 0.999f)
        {
            normalMatrix = sp.GetLastControlPoint().transform.rotation;
        }
        else
        {
            normalMatrix = sp.GetOrientationFast(tt);
        }
        return normalMatrix;
    }

    /// <summary>
    /// Same end snapping for baked splines, returning the stored first or last control point
    /// rotation.
    /// </summary>
    public static Quaternion GetOrientationFast(ICurvyBaked sp, float tt)
    {
        Quaternion normalMatrix;
        if (tt <= 0.001f)
        {
            normalMatrix = sp.GetFirstControlPointRot();
        }
        else if (tt >= 0.999f)
        {
            normalMatrix = sp.GetLastControlPointRot();
        }
        else
        {
            normalMatrix = sp.GetOrientationFast(tt);
        }
        return normalMatrix;
    }


    /// <summary>
    /// Deforms a single copy of a mesh and returns it without creating any GameObject. Vertex z is
    /// scaled by sx and added to the distance at TF offset. x and y are used directly as the
    /// cross-section offset.
    /// </summary>
    public static Mesh DeformMeshSimple(Mesh original, Matrix4x4 ltw, ICurvyBaked bs,
        float offset, float sx, Vector3 parentForPos, float threshold = 0.001f)
    {
        int vertexFlags = 0b0000000;
        vertexFlags |= original.normals.Length > 0 ? 0b0000010 : 0;
        vertexFlags |= original.uv.Length > 0 ? 0b0000100 : 0;
        vertexFlags |= original.uv2.Length > 0 ? 0b0010000 : 0;
        vertexFlags |= original.uv2.Length > 0 ? 0b0100000 : 0;
        vertexFlags |= original.tangents.Length > 0 ? 0b0001000 : 0;
        vertexFlags |= original.colors.Length > 0 ? 0b1000000 : 0;
        vertexFlags |= original.colors32.Length > 0 ? 0b10000000 : 0;
        vertexFlags |= original.bindposes.Length > 0 ? 0b100000000 : 0;

        var offsetDistance = bs.TFToDistance(offset);
        // Fixed at one copy, so the output arrays have the source sizes and triangle indices keep
        // their values.
        int iterations = 1;

        float minX = 0f;
        float minY = 0f;
        float minZ = 0f;
        float maxX = 0f;
        float maxY = 0f;
        float maxZ = 0f;

        Vector3[] finalVertsource = new Vector3[original.vertexCount * iterations];
        Vector3[] finalNormals = new Vector3[original.normals.Length * iterations];
        Vector2[] finalUV = new Vector2[original.uv.Length * iterations];
        Vector4[] finalTangent = new Vector4[original.tangents.Length * iterations];
        Vector2[] finalUV2 = new Vector2[original.uv2.Length * iterations];
        Vector2[] finalUV4 = new Vector2[original.uv2.Length * iterations];
        Color[] finalColors = new Color[original.colors.Length * iterations];
        Color32[] finalColors32 = new Color32[original.colors32.Length * iterations];
        Matrix4x4[] finalBindPoses = new Matrix4x4[original.bindposes.Length * iterations];

        Vector3[] vertices = original.vertices;
        Vector3[] normals = original.normals;
        Vector2[] uvs = original.uv;
        Vector4[] tangents = original.tangents;
        Vector2[] uv2s = original.uv2;
        Vector2[] uv4s = original.uv2;
        Color[] cols = original.colors;
        Color32[] cols32 = original.colors32;
        Matrix4x4[] bindposes = original.bindposes;

        var lastglobalpos = float.PositiveInfinity;
        var lastTF = 0f;
        var lastSplinePos = Vector3.zero;
        var lastOrientation = Quaternion.identity;
        var hits = 0;
        int finalIndex;
        // Run for all meshes
        Vector3 vertN;
        Quaternion normalMatrix;
        for (int i = 0; i < iterations; i++)
        {
            for (int j = 0; j < original.vertexCount; j++)
            {
                Vector3 vl = ltw.MultiplyPoint(vertices[j]);//vertice post rotation/position

                var px = vl.x;
                Vector3 vertexLocalPosition = new Vector3(px, vl.y, 0);

                // For example, if TF offset sits at distance 40, then sx 2 and vertex z 3 give
                // distance 46.
                var absp = offsetDistance + sx * vl.z;
                // Only consecutive vertices with the same distance reuse the previous sample.
                if (absp != lastglobalpos)
                {
                    float tt = bs.DistanceToTF(absp);
                    // The threshold parameter sets how close to either end a TF snaps to the end
                    // control points.
                    if (tt <= threshold)
                    {
                        vertN = bs.GetControlPointPos(0);
                        normalMatrix = bs.GetControlPointRot(0);
                    }
                    else if (tt >= (1 - threshold))
                    {
                        vertN = bs.GetControlPointPos(bs.ControlPointCount - 1);
                        normalMatrix = bs.GetControlPointRot(bs.ControlPointCount - 1);
                    }
                    else
                    {
                        // Uses InterpolateFast for points between the ends.
                        vertN = bs.InterpolateFast(tt);
                        normalMatrix = bs.GetOrientationFast(tt);
                    }
                    lastglobalpos = absp;
                    lastTF = tt;
                    lastSplinePos = vertN;
                    lastOrientation = normalMatrix;
                }
                else
                {
                    var tt = lastTF;
                    vertN = lastSplinePos;
                    normalMatrix = lastOrientation;
                    hits++;
                }

                finalIndex = j + (i * vertices.Length);

                // The result is relative to parentForPos, so the caller places the returned mesh's
                // object there.
                finalVertsource[finalIndex] = (normalMatrix * vertexLocalPosition) + vertN - parentForPos;

                minX = finalVertsource[finalIndex].x < minX ? finalVertsource[finalIndex].x : minX;
                minY = finalVertsource[finalIndex].y < minY ? finalVertsource[finalIndex].y : minY;
                minZ = finalVertsource[finalIndex].z < minZ ? finalVertsource[finalIndex].z : minZ;

                maxX = finalVertsource[finalIndex].x > maxX ? finalVertsource[finalIndex].x : maxX;
                maxY = finalVertsource[finalIndex].y > maxY ? finalVertsource[finalIndex].y : maxY;
                maxZ = finalVertsource[finalIndex].z > maxZ ? finalVertsource[finalIndex].z : maxZ;

                if ((vertexFlags & 0b0000010) > 0)
                {
                    finalNormals[finalIndex] = normalMatrix * normals[j];
                }

                if ((vertexFlags & 0b0000100) > 0)
                {
                    finalUV[finalIndex] = uvs[j];
                }

                if ((vertexFlags & 0b0001000) > 0)
                {
                    finalTangent[finalIndex] = tangents[j];
                }

                if ((vertexFlags & 0b0010000) > 0)
                {
                    finalUV2[finalIndex] = uv2s[j];
                }

                if (vertexFlags > 0b0010000)//Apply option if more channels are active
                {
                    if ((vertexFlags & 0b0100000) > 0)
                    {
                        finalUV4[finalIndex] = uv4s[j];
                    }

                    if ((vertexFlags & 0b1000000) > 0)
                    {
                        finalColors[finalIndex] = cols[j];
                    }

                    if ((vertexFlags & 0b10000000) > 0)
                    {
                        finalColors32[finalIndex] = cols32[j];
                    }

                    if ((vertexFlags & 0b100000000) > 0)
                    {
                        if (j == 0)
                        {
                            Array.Copy(bindposes, 0, finalBindPoses, i * bindposes.Length, bindposes.Length);
                        }
                    }
                }
            }
        }

        Mesh newMesh = new Mesh
        {
            name = original.name,
            vertices = finalVertsource,
            normals = finalNormals,
            uv = finalUV,
            tangents = finalTangent,
            uv2 = finalUV2,
            colors = finalColors,
            colors32 = finalColors32,
            bindposes = finalBindPoses
        };
        newMesh.uv2 = finalUV4;
        Vector3 minV = new Vector3(minX, minY, minZ);
        Vector3 maxV = new Vector3(maxX, maxY, maxZ);
        newMesh.bounds = new Bounds(((maxV - minV) * 0.5f) + minV, maxV - minV);

        var subMeshLengths = vertices.Length;

        // With one copy, each submesh's triangles are copied with an offset of zero.
        for (int b = 0; b < original.subMeshCount; b++)
        {

            int[] triangles = original.GetTriangles(b);
            var tlen = triangles.Length;
            int[] newTriangles = new int[tlen * iterations];
            for (int i = 0; i < iterations; i++)
            {
                for (int j = 0; j < tlen; j++)
                {
                    newTriangles[j + (i * tlen)] = triangles[j] + (i * subMeshLengths);
                }
            }
            newMesh.SetTriangles(newTriangles, b);
        }

        return newMesh;
    }
}
