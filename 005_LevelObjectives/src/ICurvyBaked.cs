using UnityEngine;

/// <summary>
/// A spline sampled once into a table, so that position, orientation, TF and distance lookups need
/// no spline maths. TF runs from 0 at the first control point to 1 at the last.
/// </summary>
public interface ICurvyBaked
{
    string name { get; }

    /// <summary>Length of the sampled curve.</summary>
    float Length { get; }
    /// <summary>Samples per segment between two control points.</summary>
    int Granularity { get; }
    int ControlPointCount { get; }

    bool ShowControlPoints { get; set; }
    bool ShowApproximation { get; set; }
    bool ShowOrientation { get; set; }
    bool ShowTangents { get; set; }

    Vector3 GetControlPointPos(int index);
    Quaternion GetControlPointRot(int index);
    Vector3 GetFirstControlPointPos();
    Quaternion GetFirstControlPointRot();
    Vector3 GetLastControlPointPos();
    Quaternion GetLastControlPointRot();

    /// <summary>Smooth position through the samples.</summary>
    Vector3 Interpolate(float tf);
    /// <summary>Position on the straight line between the two nearest samples.</summary>
    Vector3 InterpolateFast(float tf);
    Quaternion GetOrientationFast(float tf);
    Vector3 GetTangentFast(float tf);

    float DistanceToTF(float distance);
    float TFToDistance(float tf);

    /// <summary>The nearest point on the sampled polyline, and its TF.</summary>
    Vector3 GetNearestPointOnApproximation(Vector3 position, out float tf);
    /// <summary>The TF of the nearest point, refined on the smooth curve.</summary>
    float GetNearestPointTFCatmulRom(Vector3 position);

    /// <summary>Bounds of the samples after the matrix.</summary>
    Bounds GetBounds(Matrix4x4 matrix);

    void DrawGizmos(bool selected, Color color, int steps = -1);
}
