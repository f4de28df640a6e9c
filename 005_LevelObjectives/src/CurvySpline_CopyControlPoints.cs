using UnityEngine;

/// <summary>
/// Adds additinal functionality to the CurvySpline class.
/// </summary>
public static class CurvySpline_CopyControlPoints
{
    /// <summary>
    /// Copies the control points from another spline. The original control points of the spline are destoryed.
    /// </summary>
    /// <param name="target">The curvy spline to move control points onto.</param>
    /// <param name="source">The spline that has the control points desired to be on the target spline.</param>
	public static void CopyControlPointsFrom (this CurvySpline target, CurvySpline source)
    {
        bool dirty = false; // tracks if the spline was actually modified

        // add control points
        while(target.ControlPointCount < source.ControlPointCount)
        {
            // the returned control point is not needed
            target.Add(null, false);
            dirty = true;
        }

        // remove control points
        while(target.ControlPointCount > source.ControlPointCount)
        {
            // Points are removed from the end, so the ones kept are the leading points, which line
            // up by index with the source's points.
            CurvySplineSegment controlPoint = target.ControlPoints[target.ControlPointCount - 1];
            target.Delete(controlPoint, false);

            // delete instantly
            Object.DestroyImmediate(controlPoint);
            dirty = true;
        }
        
        // Both loops above leave the counts equal, so source.ControlPoints[i] exists for every i
        // here.
        for (int i = 0; i < target.ControlPointCount; i++)
        {
            //Clear connection
            target.ControlPoints[i].ClearConnections();
            Transform transformA = target.ControlPoints[i].transform;
            Transform transformB = source.ControlPoints[i].transform;
            dirty |= transformA.localPosition != transformB.localPosition;
            dirty |= transformA.localRotation != transformB.localRotation;
            dirty |= transformA.localScale != transformB.localScale;
            
            // Local values are copied, so each point matches the source relative to its own
            // spline's transform. World positions differ when the two splines' transforms differ.
            transformA.localPosition = transformB.localPosition;
            transformA.localRotation = transformB.localRotation;
            transformA.localScale = transformB.localScale;
        }

        // Refresh runs only when the point count or some local transform changed. Clearing
        // connections alone does not trigger it.
        if (dirty) 
        {
            target.Refresh();
        }
    }
}
