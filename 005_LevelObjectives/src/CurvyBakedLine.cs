using UnityEngine;

/// <summary>
/// A straight spline from start to end with one rotation all along; TF and distance are in
/// proportion.
/// </summary>
public class CurvyBakedLine : ICurvyBaked
{
    const float kGizmoPointSize = 0.25f;

    string m_Name;
    Vector3 m_Start;
    Vector3 m_End;
    Quaternion m_Rotation;
    Vector3 m_Tangent;
    float m_Length;

    public bool ShowControlPoints { get; set; }
    public bool ShowApproximation { get; set; }
    public bool ShowOrientation { get; set; }
    public bool ShowTangents { get; set; }

    public CurvyBakedLine(string name, Vector3 start, Vector3 end, Quaternion rotation)
    {
        m_Name = name;
        m_Start = start;
        m_End = end;
        m_Rotation = rotation;
        m_Length = Vector3.Distance(start, end);
        // A zero-length line has no direction, so the tangent falls back to the rotation's
        // forward.
        m_Tangent = m_Length > 0f ? (end - start) / m_Length : rotation * Vector3.forward;
        ShowControlPoints = true;
    }

    public string name
    {
        get { return m_Name; }
    }

    public float Length
    {
        get { return m_Length; }
    }

    public int Granularity
    {
        get { return 1; }
    }

    public int ControlPointCount
    {
        get { return 2; }
    }

    public Vector3 GetControlPointPos(int index)
    {
        // Index 0 is the start; every other index, including out-of-range ones, returns the end.
        return index == 0 ? m_Start : m_End;
    }

    public Quaternion GetControlPointRot(int index)
    {
        // One rotation for the whole line, whatever the index.
        return m_Rotation;
    }

    public Vector3 GetFirstControlPointPos()
    {
        return m_Start;
    }

    public Quaternion GetFirstControlPointRot()
    {
        return m_Rotation;
    }

    public Vector3 GetLastControlPointPos()
    {
        return m_End;
    }

    public Quaternion GetLastControlPointRot()
    {
        return m_Rotation;
    }

    public Vector3 Interpolate(float tf)
    {
        // Vector3.Lerp clamps tf, so points never leave the segment; Interpolate and
        // InterpolateFast give the same result.
        return Vector3.Lerp(m_Start, m_End, tf);
    }

    public Vector3 InterpolateFast(float tf)
    {
        return Vector3.Lerp(m_Start, m_End, tf);
    }

    public Quaternion GetOrientationFast(float tf)
    {
        return m_Rotation;
    }

    public Vector3 GetTangentFast(float tf)
    {
        return m_Tangent;
    }

    public float DistanceToTF(float distance)
    {
        // Distances outside the line clamp to TF 0 or 1. A zero-length line always gives 0.
        return m_Length > 0f ? Mathf.Clamp01(distance / m_Length) : 0f;
    }

    public float TFToDistance(float tf)
    {
        return Mathf.Clamp01(tf) * m_Length;
    }

    public Vector3 GetNearestPointOnApproximation(Vector3 position, out float tf)
    {
        // Projects the position onto the line and clamps it. For example, length 10 and a
        // projection of 4 give TF 0.4.
        tf = m_Length > 0f ? Mathf.Clamp01(Vector3.Dot(position - m_Start, m_Tangent) / m_Length) : 0f;
        return Interpolate(tf);
    }

    public float GetNearestPointTFCatmulRom(Vector3 position)
    {
        float tf;
        GetNearestPointOnApproximation(position, out tf);
        return tf;
    }

    public Bounds GetBounds(Matrix4x4 matrix)
    {
        Bounds bounds = new Bounds(matrix.MultiplyPoint(m_Start), Vector3.zero);
        bounds.Encapsulate(matrix.MultiplyPoint(m_End));
        return bounds;
    }

    public void DrawGizmos(bool selected, Color color, int steps = -1)
    {
        Gizmos.color = color;
        Gizmos.DrawLine(m_Start, m_End);

        if (ShowOrientation)
        {
            Gizmos.DrawRay(m_Start, m_Rotation * Vector3.up);
            Gizmos.DrawRay(m_End, m_Rotation * Vector3.up);
        }
        if (ShowTangents)
        {
            Gizmos.DrawRay(m_Start, m_Tangent);
        }
        // ShowApproximation also shows the end spheres, since a line's only samples are its two
        // ends.
        if (ShowControlPoints || ShowApproximation || selected)
        {
            Gizmos.DrawWireSphere(m_Start, kGizmoPointSize);
            Gizmos.DrawWireSphere(m_End, kGizmoPointSize);
        }
    }
}
