/*
 * Builds a baked representation of a spline or point array, returning a lightweight line object
 * when the input is straight and a full CurvyBaked otherwise.
 */
using UnityEngine;

/// <summary>
/// Factory class to create a baked spline
/// </summary>
public class CurvyBakedFactory
{
    /// <summary>
    /// Global switch shared by every overload; when true the straight-line check is skipped and a
    /// CurvyBaked is always built.
    /// </summary>
    public static bool disableStraightLines;

    public static ICurvyBaked Create(CurvySpline spline, int chunkSize = -1)
    {
        return Create(spline, Matrix4x4.identity, chunkSize);
    }

    public static ICurvyBaked Create(CurvySpline spline, Matrix4x4 localToWorldMatrix, int chunkSize = -1)
    {
        // Straight line
        if (!disableStraightLines && CurvySpline_IsStraightLine.IsStraightLine(spline, 0.01f))
        {
            // Only the first and last control points are kept, moved into world space; the
            // rotation combines the matrix rotation with the first point's rotation.
            return new CurvyBakedLine(spline.name, localToWorldMatrix.MultiplyPoint(spline.ControlPoints[0].Position), localToWorldMatrix.MultiplyPoint(spline.ControlPoints[spline.ControlPointCount - 1].Position), Matrix44_GetRotation.GetRotation(localToWorldMatrix) * spline.ControlPoints[0].Transform.rotation);
        }

        return new CurvyBaked(spline, localToWorldMatrix, chunkSize);
    }

    public static ICurvyBaked Create(Vector3[] points, Quaternion[] orients = null, int chunkSize = 20)
    {
        // Straight Line
        if (!disableStraightLines && CurvySpline_IsStraightLine.IsStraightLine(points, orients, 0.01f))
        {
            // Without orientations the line uses identity rotation, and it gets no name.
            return new CurvyBakedLine(null, points[0], points[points.Length - 1], orients != null ? orients[0] : Quaternion.identity);
        }

        return new CurvyBaked(points, orients, chunkSize);
    }
}
