using UnityEngine;

public partial class Performance
{
    /// <summary>
    /// The four ways of taking the three-point spline's control points to world space, from the cached
    /// transform of each point to one matrix for the whole spline.
    /// </summary>
    void OptimizedTransformation()
    {
        CurvySpline spline = m_SplinesToClean[0];
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            Vector3 p = spline.ControlPoints[i].Position;
        }
    }

    void OldOptimizedTransformation()
    {
        CurvySpline spline = m_SplinesToClean[0];
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            Vector3 p = spline.Transform.TransformPoint(spline.ControlPoints[i].Transform.localPosition);
        }
    }

    void NewOptimizedTransformation()
    {
        CurvySpline spline = m_SplinesToClean[0];
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            Vector3 p = spline.Transform.localToWorldMatrix.MultiplyPoint3x4(spline.ControlPoints[i].Transform.localPosition);
        }
    }

    void NewerOptimizedTransformation()
    {
        CurvySpline spline = m_SplinesToClean[0];
        Matrix4x4 localToWorld = spline.Transform.localToWorldMatrix;
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            Vector3 p = localToWorld.MultiplyPoint3x4(spline.ControlPoints[i].Transform.localPosition);
        }
    }

    /// <summary>
    /// Nearest point to the point at length (x, y), given in the spline's own space or in world space.
    /// </summary>
    void GetNearestPointOnStaticSpline3(Vector2 length, Space space)
    {
        GetNearestPoint(m_SplinesToClean[0], length, space);
    }

    void GetNearestPointOnStaticSpline11(Vector2 length, Space space)
    {
        GetNearestPoint(m_SplinesToClean[1], length, space);
    }

    void GetNearestPointOnStaticSpline101(Vector2 length, Space space)
    {
        GetNearestPoint(m_SplinesToClean[3], length, space);
    }

    /// <summary>
    /// Nearest point to a point one unit above the 101-point spline, length.x along it.
    /// </summary>
    void GetNearestPointOnStaticSpline101MinDistance1(Vector2 length)
    {
        CurvySpline spline = m_SplinesToClean[3];
        float tf = spline.DistanceToTF(length.x);
        Vector3 p = spline.Interpolate(tf) + spline.GetOrientationUpFast(tf);
        spline.GetNearestPointTF(p);
    }

    float GetNearestPoint(CurvySpline spline, Vector2 length, Space space)
    {
        Vector3 p = space == Space.Self ? spline.Transform.TransformPoint(length) : (Vector3)length;
        return spline.GetNearestPointTF(p);
    }

    /// <summary>
    /// The point of the 51-point spline nearest to m_Length, worked out on the exact curve.
    /// </summary>
    void NearestInterpolatorFloat()
    {
        CurvySpline spline = m_SplinesToClean[2];
        float tf = spline.GetNearestPointTF(m_Length);
        Vector3 p = spline.Interpolate(tf);
    }

    /// <summary>
    /// The same, read from the spline's cached approximation.
    /// </summary>
    void NearestInterpolatorFloatCached()
    {
        CurvySpline spline = m_SplinesToClean[2];
        float tf = spline.GetNearestPointTF(m_Length);
        Vector3 p = spline.InterpolateFast(tf);
    }
}
