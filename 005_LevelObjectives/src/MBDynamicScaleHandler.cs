/*
 * Swells a spline mesh around a walker moving along it. Start waits for the spline, hooks the
 * mesh's scale callback and computes a window of TF values. Update tracks whether the walker is in
 * that window and rebuilds the mesh. During the rebuild, the callback scales each point by how
 * near it is to the walker.
 */
using System.Collections;
using UnityEngine;

public class MBDynamicScaleHandler : MonoBehaviour
{
    public SplinePathMeshBuilder SplineMesh;
    SplineWalker walker;
    float minTF;
    float maxTF;
    float scaleLength = 1.5f;
    bool scaleChanged;

    IEnumerator Start()
    {
        walker = GetComponent<SplineWalker>();
        // The walker's spline must be initialized before distance and TF conversions are used.
        while(!walker.Spline.IsInitialized) { yield return null; }
        SplineMesh.OnGetScale += OnGetScaleHandle;
        // The window is the mesh's own range widened by scaleLength distance units on each side.
        minTF = SplineMesh.Spline.DistanceToTF(SplineMesh.Spline.TFToDistance(SplineMesh.FromTF) - scaleLength);
        maxTF = SplineMesh.Spline.DistanceToTF(SplineMesh.Spline.TFToDistance(SplineMesh.ToTF) + scaleLength);
    }

    void OnDestroy()
    {
        SplineMesh.OnGetScale -= OnGetScaleHandle;
    }

	// Update is called once per frame
	void Update ()
    {
		if(SplineMesh)
        {
            bool hasDistanceTemp = scaleChanged;
            scaleChanged = walker.TF >= minTF && walker.TF <= maxTF;

            // Rebuild every frame inside the window, plus once on leaving it so the mesh returns
            // to unit scale.
            if (scaleChanged || hasDistanceTemp != scaleChanged)
            {
                SplineMesh.Refresh();
            }
        }
	}

    Vector3 OnGetScaleHandle(SplinePathMeshBuilder builder, float tf)
    {
        if(scaleChanged)
        {
            float tfDist = walker.Spline.TFToDistance(walker.TF);
            float dist = walker.Spline.TFToDistance(tf);
            float diff = tfDist - dist;
            float absDiff = Mathf.Abs(diff);

            float cosVal = 0;

            // The cosine input runs from 0 to 1, giving scale 2 at the walker and about 1.54 at
            // the edge. For example, absDiff 0.75 gives cos(0.5) ≈ 0.878 and scale ≈ 1.88. Beyond
            // the edge, scale drops straight to 1.
            if (absDiff <= scaleLength)
            {
                cosVal = Mathf.Cos(absDiff/scaleLength);
            }

            return Vector3.one * (1 + cosVal);
        }
        else { return Vector3.one; };
    }

    
}
