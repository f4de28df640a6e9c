// Stand-in for Curvy's sample SplinePathMeshBuilder: extrudes a flat strip CapWidth wide along a spline from FromTF to ToTF into its MeshFilter's mesh (held, not drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class SplinePathMeshBuilder : MonoBehaviour
{
    /// <summary>Asked at each extrusion step for the scale of the cross-section there.</summary>
    public delegate Vector3 GetScaleEvent(SplinePathMeshBuilder sender, float tf);

    public CurvySplineBase Spline;
    public float FromTF;
    public float ToTF = 1f;
    public float CapWidth = 1f;

    public event GetScaleEvent OnGetScale;

    [NonSerialized] Mesh mMesh;

    void OnEnable()
    {
        if (Spline)
        {
            Spline.OnRefresh += OnSplineRefresh;
            if (Spline.IsInitialized)
            {
                Refresh();
            }
        }
    }

    void OnDisable()
    {
        if (Spline)
        {
            Spline.OnRefresh -= OnSplineRefresh;
        }
    }

    void OnSplineRefresh(CurvySplineBase sender)
    {
        Refresh();
    }

    /// <summary>Rebuilds the mesh, one step per approximation line of the spline between FromTF and ToTF, in this transform's local space.</summary>
    public void Refresh()
    {
        if (!Spline || !Spline.IsInitialized)
        {
            return;
        }
        float from = Mathf.Clamp01(Mathf.Min(FromTF, ToTF));
        float to = Mathf.Clamp01(Mathf.Max(FromTF, ToTF));
        int lines = Mathf.Max(1, Spline.GetApproximation().Length - 1);
        int steps = Mathf.Max(1, Mathf.CeilToInt((to - from) * lines));

        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();
        float startDistance = Spline.TFToDistance(from);
        for (int i = 0; i <= steps; i++)
        {
            float tf = Mathf.Lerp(from, to, i / (float)steps);
            Vector3 scale = OnGetScale != null ? OnGetScale(this, tf) : Vector3.one;
            Vector3 centre = Spline.Interpolate(tf);
            Vector3 side = Spline.GetOrientationFast(tf) * new Vector3(CapWidth * 0.5f * scale.x, 0f, 0f);
            vertices.Add(transform.InverseTransformPoint(centre - side));
            vertices.Add(transform.InverseTransformPoint(centre + side));
            float v = Spline.TFToDistance(tf) - startDistance;
            uvs.Add(new Vector2(0f, v));
            uvs.Add(new Vector2(1f, v));
            if (i > 0)
            {
                int a = (i - 1) * 2;
                triangles.Add(a);
                triangles.Add(a + 2);
                triangles.Add(a + 1);
                triangles.Add(a + 1);
                triangles.Add(a + 2);
                triangles.Add(a + 3);
            }
        }

        if (mMesh == null)
        {
            mMesh = new Mesh();
            mMesh.name = name + " Path";
        }
        mMesh.Clear();
        mMesh.SetVertices(vertices);
        mMesh.SetUVs(0, uvs);
        mMesh.SetTriangles(triangles, 0);
        mMesh.RecalculateNormals();
        mMesh.RecalculateBounds();
        GetComponent<MeshFilter>().sharedMesh = mMesh;
    }
}
