using UnityEngine;

/// <summary>
/// A spline baked into a table of samples evenly spaced in TF, with the distance along the curve at
/// each sample. Made from a CurvySpline seen through a matrix, or from points and rotations joined
/// by Catmull-Rom segments.
/// </summary>
public class CurvyBaked : ICurvyBaked
{
    const int kNearestRefineSteps = 16;
    const float kGizmoPointSize = 0.25f;

    string m_Name;
    int m_Granularity;

    Vector3[] m_ControlPointPositions;
    Quaternion[] m_ControlPointRotations;

    Vector3[] m_Positions;
    Quaternion[] m_Orientations;
    Vector3[] m_Tangents;
    float[] m_Distances;

    public bool ShowControlPoints { get; set; }
    public bool ShowApproximation { get; set; }
    public bool ShowOrientation { get; set; }
    public bool ShowTangents { get; set; }

    /// <summary>
    /// Samples the spline at its own TFs, so a TF here is the same TF on the spline. The spline's
    /// granularity is used per segment; a positive chunkSize caps the samples of the whole spline.
    /// </summary>
    public CurvyBaked(CurvySpline spline, Matrix4x4 localToWorldMatrix, int chunkSize = -1)
    {
        m_Name = spline.name;
        ShowControlPoints = true;

        Quaternion matrixRotation = Matrix44_GetRotation.GetRotation(localToWorldMatrix);
        int controlPointCount = spline.ControlPointCount;
        m_ControlPointPositions = new Vector3[controlPointCount];
        m_ControlPointRotations = new Quaternion[controlPointCount];
        for (int i = 0; i < controlPointCount; i++)
        {
            m_ControlPointPositions[i] = localToWorldMatrix.MultiplyPoint(spline.ControlPoints[i].Position);
            m_ControlPointRotations[i] = matrixRotation * spline.ControlPoints[i].Transform.rotation;
        }

        // A closed spline has one segment per control point and an open one has one fewer. For
        // example, 4 points give 4 closed segments or 3 open ones.
        int segmentCount = spline.Closed ? controlPointCount : controlPointCount - 1;
        m_Granularity = Mathf.Max(1, spline.Granularity);
        if (chunkSize > 0 && segmentCount > 0)
        {
            // A positive chunkSize caps the whole sample count by sharing it across segments. For
            // example, granularity 20, chunkSize 50 and 4 segments give min(20, 50/4=12) = 12, so
            // 49 samples. Integer division can give 0, so the result is kept at least 1.
            m_Granularity = Mathf.Max(1, Mathf.Min(m_Granularity, chunkSize / segmentCount));
        }

        // An open spline with fewer than two points, or an empty closed spline, has no segments
        // and is baked as at most one sample.
        if (segmentCount < 1)
        {
            BakeSinglePoint();
            return;
        }

        int sampleCount = segmentCount * m_Granularity + 1;
        m_Positions = new Vector3[sampleCount];
        m_Orientations = new Quaternion[sampleCount];
        for (int k = 0; k < sampleCount; k++)
        {
            // Samples are evenly spaced in TF, so sample k lies at the spline's own TF k/(n-1).
            // For example, with 31 samples, sample 15 is at TF 0.5.
            float tf = k / (float)(sampleCount - 1);
            m_Positions[k] = localToWorldMatrix.MultiplyPoint(spline.Interpolate(tf));
            m_Orientations[k] = matrixRotation * spline.GetOrientationFast(tf);
        }
        BakeTangentsAndDistances();
    }

    /// <summary>
    /// The curve passes through every point; chunkSize samples are taken per segment. Without
    /// rotations each sample faces along the curve with its head up.
    /// </summary>
    public CurvyBaked(Vector3[] points, Quaternion[] orients = null, int chunkSize = 20)
    {
        ShowControlPoints = true;

        int controlPointCount = points.Length;
        m_ControlPointPositions = (Vector3[])points.Clone();
        m_ControlPointRotations = new Quaternion[controlPointCount];
        m_Granularity = Mathf.Max(1, chunkSize);

        int segmentCount = controlPointCount - 1;
        if (segmentCount < 1)
        {
            if (controlPointCount == 1)
            {
                // With no rotations given, a lone point faces identity. orients, when given, must
                // be at least as long as points.
                m_ControlPointRotations[0] = orients != null ? orients[0] : Quaternion.identity;
            }
            BakeSinglePoint();
            return;
        }

        int sampleCount = segmentCount * m_Granularity + 1;
        m_Positions = new Vector3[sampleCount];
        m_Orientations = new Quaternion[sampleCount];
        for (int segment = 0; segment < segmentCount; segment++)
        {
            // At the ends the missing neighbour repeats the end point, so the first and last
            // segments still pass through their end points.
            Vector3 p0 = points[Mathf.Max(segment - 1, 0)];
            Vector3 p1 = points[segment];
            Vector3 p2 = points[segment + 1];
            Vector3 p3 = points[Mathf.Min(segment + 2, controlPointCount - 1)];
            for (int j = 0; j < m_Granularity; j++)
            {
                float t = j / (float)m_Granularity;
                int k = segment * m_Granularity + j;
                m_Positions[k] = CatmullRom(p0, p1, p2, p3, t);
                if (orients != null)
                {
                    // Orientation turns between the two control point rotations and ignores the
                    // curve's bend.
                    m_Orientations[k] = Quaternion.Slerp(orients[segment], orients[segment + 1], t);
                }
            }
        }
        // The inner loop stops short of t = 1, so the final sample is set to the last point
        // exactly.
        m_Positions[sampleCount - 1] = points[controlPointCount - 1];
        if (orients != null)
        {
            m_Orientations[sampleCount - 1] = orients[controlPointCount - 1];
        }

        // Must run before the orientation loop below, which reads m_Tangents when no rotations are
        // given.
        BakeTangentsAndDistances();

        if (orients == null)
        {
            for (int k = 0; k < sampleCount; k++)
            {
                m_Orientations[k] = Quaternion.LookRotation(m_Tangents[k], Vector3.up);
            }
        }
        for (int i = 0; i < controlPointCount; i++)
        {
            // Control point i sits at sample i * granularity, so its rotation can be read from
            // there.
            m_ControlPointRotations[i] = orients != null ? orients[i] : m_Orientations[i * m_Granularity];
        }
    }

    void BakeSinglePoint()
    {
        // No control points give empty tables. Every lookup then returns its default: zero
        // position, identity, forward or 0.
        int sampleCount = m_ControlPointPositions.Length > 0 ? 1 : 0;
        m_Positions = new Vector3[sampleCount];
        m_Orientations = new Quaternion[sampleCount];
        if (sampleCount > 0)
        {
            m_Positions[0] = m_ControlPointPositions[0];
            m_Orientations[0] = m_ControlPointRotations[0];
        }
        BakeTangentsAndDistances();
    }

    /// <summary>
    /// Tangents are the normalised central differences of the samples (one-sided at the ends);
    /// distances add up the sample steps.
    /// </summary>
    void BakeTangentsAndDistances()
    {
        int sampleCount = m_Positions.Length;
        m_Tangents = new Vector3[sampleCount];
        m_Distances = new float[sampleCount];

        for (int k = 0; k < sampleCount; k++)
        {
            // Central difference between neighbours, one-sided at the ends because of the index
            // clamps. A zero difference, as with one sample or repeated points, falls back to
            // forward.
            Vector3 delta = m_Positions[Mathf.Min(k + 1, sampleCount - 1)] - m_Positions[Mathf.Max(k - 1, 0)];
            m_Tangents[k] = delta.sqrMagnitude > 0f ? delta.normalized : Vector3.forward;

            if (k > 0)
            {
                // The distances are cumulative chord lengths between samples, so Length slightly
                // underestimates the true curve length.
                m_Distances[k] = m_Distances[k - 1] + Vector3.Distance(m_Positions[k - 1], m_Positions[k]);
            }
        }
    }

    static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        // Uniform Catmull-Rom: it gives p1 at t = 0 and p2 at t = 1, with tangents taken from the
        // neighbouring points.
        return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    /// <summary>
    /// The sample interval holding tf, and how far into it tf lies. Needs two samples.
    /// </summary>
    void FindSample(float tf, out int index, out float t)
    {
        int last = m_Positions.Length - 1;
        // For example, 5 samples (last = 4) and tf 0.6 give f = 2.4, index 2 and t 0.4. tf 1 gives
        // f = 4, clamped to index 3 with t 1, so index + 1 stays in range.
        float f = Mathf.Clamp01(tf) * last;
        index = Mathf.Min((int)f, last - 1);
        t = f - index;
    }

    public string name
    {
        get { return m_Name; }
    }

    public float Length
    {
        get { return m_Distances.Length > 0 ? m_Distances[m_Distances.Length - 1] : 0f; }
    }

    public int Granularity
    {
        get { return m_Granularity; }
    }

    public int ControlPointCount
    {
        get { return m_ControlPointPositions.Length; }
    }

    public Vector3 GetControlPointPos(int index)
    {
        return m_ControlPointPositions[index];
    }

    public Quaternion GetControlPointRot(int index)
    {
        return m_ControlPointRotations[index];
    }

    public Vector3 GetFirstControlPointPos()
    {
        return m_ControlPointPositions[0];
    }

    public Quaternion GetFirstControlPointRot()
    {
        return m_ControlPointRotations[0];
    }

    public Vector3 GetLastControlPointPos()
    {
        return m_ControlPointPositions[m_ControlPointPositions.Length - 1];
    }

    public Quaternion GetLastControlPointRot()
    {
        return m_ControlPointRotations[m_ControlPointRotations.Length - 1];
    }

    public Vector3 Interpolate(float tf)
    {
        if (m_Positions.Length < 2)
        {
            return m_Positions.Length == 1 ? m_Positions[0] : Vector3.zero;
        }
        int index;
        float t;
        FindSample(tf, out index, out t);
        int last = m_Positions.Length - 1;
        // Smooth curve through the baked samples, with neighbours clamped at the ends. It can
        // differ slightly from the straight-line InterpolateFast between samples.
        return CatmullRom(m_Positions[Mathf.Max(index - 1, 0)], m_Positions[index], m_Positions[index + 1], m_Positions[Mathf.Min(index + 2, last)], t);
    }

    public Vector3 InterpolateFast(float tf)
    {
        if (m_Positions.Length < 2)
        {
            return m_Positions.Length == 1 ? m_Positions[0] : Vector3.zero;
        }
        int index;
        float t;
        FindSample(tf, out index, out t);
        // FindSample keeps t in [0,1], so the unclamped lerp never leaves the interval.
        return Vector3.LerpUnclamped(m_Positions[index], m_Positions[index + 1], t);
    }

    public Quaternion GetOrientationFast(float tf)
    {
        if (m_Orientations.Length < 2)
        {
            return m_Orientations.Length == 1 ? m_Orientations[0] : Quaternion.identity;
        }
        int index;
        float t;
        FindSample(tf, out index, out t);
        return Quaternion.Slerp(m_Orientations[index], m_Orientations[index + 1], t);
    }

    public Vector3 GetTangentFast(float tf)
    {
        if (m_Tangents.Length < 2)
        {
            return m_Tangents.Length == 1 ? m_Tangents[0] : Vector3.forward;
        }
        int index;
        float t;
        FindSample(tf, out index, out t);
        // Renormalised because a lerp between two unit vectors is shorter than unit length
        // mid-way.
        return Vector3.Lerp(m_Tangents[index], m_Tangents[index + 1], t).normalized;
    }

    public float TFToDistance(float tf)
    {
        if (m_Distances.Length < 2)
        {
            return 0f;
        }
        int index;
        float t;
        FindSample(tf, out index, out t);
        return Mathf.Lerp(m_Distances[index], m_Distances[index + 1], t);
    }

    /// <summary>
    /// Distances outside the curve give TF 0 or 1.
    /// </summary>
    public float DistanceToTF(float distance)
    {
        int last = m_Distances.Length - 1;
        // With a single sample or a zero-length curve every distance maps to TF 0.
        if (last < 1 || Length <= 0f)
        {
            return 0f;
        }
        if (distance <= 0f)
        {
            return 0f;
        }
        if (distance >= Length)
        {
            return 1f;
        }

        // The last sample at or before the distance.
        int low = 0;
        int high = last;
        // Keeps m_Distances[low] <= distance < m_Distances[high]. The early returns above
        // guarantee the distance lies strictly inside the curve.
        while (high - low > 1)
        {
            int middle = (low + high) / 2;
            if (m_Distances[middle] <= distance)
            {
                low = middle;
            }
            else
            {
                high = middle;
            }
        }
        float span = m_Distances[low + 1] - m_Distances[low];
        // Repeated samples give a zero-length span; TF then snaps to the lower sample.
        float t = span > 0f ? (distance - m_Distances[low]) / span : 0f;
        // For example, last = 10, low = 3 and t = 0.5 give TF 0.35.
        return (low + t) / last;
    }

    public Vector3 GetNearestPointOnApproximation(Vector3 position, out float tf)
    {
        int last = m_Positions.Length - 1;
        if (last < 1)
        {
            tf = 0f;
            return m_Positions.Length == 1 ? m_Positions[0] : Vector3.zero;
        }

        Vector3 nearest = m_Positions[0];
        float nearestSqrDistance = float.MaxValue;
        tf = 0f;
        // Checks every sample segment by brute force. The TF found is linear in sample index, not
        // in distance.
        for (int i = 0; i < last; i++)
        {
            Vector3 start = m_Positions[i];
            Vector3 step = m_Positions[i + 1] - start;
            float stepSqrLength = step.sqrMagnitude;
            float u = stepSqrLength > 0f ? Mathf.Clamp01(Vector3.Dot(position - start, step) / stepSqrLength) : 0f;
            Vector3 point = start + step * u;
            float sqrDistance = (position - point).sqrMagnitude;
            if (sqrDistance < nearestSqrDistance)
            {
                nearestSqrDistance = sqrDistance;
                nearest = point;
                tf = (i + u) / last;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Starts from the nearest point on the samples and narrows the TF on the smooth curve within
    /// one sample either side.
    /// </summary>
    public float GetNearestPointTFCatmulRom(Vector3 position)
    {
        float tf;
        GetNearestPointOnApproximation(position, out tf);
        int last = m_Positions.Length - 1;
        if (last < 1)
        {
            return tf;
        }

        // Searches only one sample interval either side of the rough TF, so a closer stretch of
        // curve outside that window is never found.
        float low = Mathf.Max(0f, tf - 1f / last);
        float high = Mathf.Min(1f, tf + 1f / last);
        // Ternary search assumes the distance has a single minimum inside the window. 16 steps
        // shrink the window to about (2/3)^16, roughly 0.15 %.
        for (int i = 0; i < kNearestRefineSteps; i++)
        {
            float a = low + (high - low) / 3f;
            float b = high - (high - low) / 3f;
            if ((Interpolate(a) - position).sqrMagnitude < (Interpolate(b) - position).sqrMagnitude)
            {
                high = b;
            }
            else
            {
                low = a;
            }
        }
        return (low + high) * 0.5f;
    }

    public Bounds GetBounds(Matrix4x4 matrix)
    {
        if (m_Positions.Length == 0)
        {
            return new Bounds();
        }
        Bounds bounds = new Bounds(matrix.MultiplyPoint(m_Positions[0]), Vector3.zero);
        for (int k = 1; k < m_Positions.Length; k++)
        {
            bounds.Encapsulate(matrix.MultiplyPoint(m_Positions[k]));
        }
        return bounds;
    }

    /// <summary>
    /// Draws the curve as steps straight lines, or one line per sample when steps is not positive.
    /// </summary>
    public void DrawGizmos(bool selected, Color color, int steps = -1)
    {
        if (m_Positions.Length < 2)
        {
            return;
        }

        Gizmos.color = color;
        // A non-positive steps value draws one line per sample interval.
        int count = steps > 0 ? steps : m_Positions.Length - 1;
        Vector3 previous = InterpolateFast(0f);
        for (int i = 1; i <= count; i++)
        {
            Vector3 next = InterpolateFast(i / (float)count);
            Gizmos.DrawLine(previous, next);
            previous = next;
        }

        for (int k = 0; k < m_Positions.Length; k++)
        {
            if (ShowApproximation)
            {
                Gizmos.DrawSphere(m_Positions[k], kGizmoPointSize * 0.5f);
            }
            if (ShowOrientation)
            {
                Gizmos.DrawRay(m_Positions[k], m_Orientations[k] * Vector3.up);
            }
            if (ShowTangents)
            {
                Gizmos.DrawRay(m_Positions[k], m_Tangents[k]);
            }
        }

        // Control points are also drawn whenever the object is selected, whatever
        // ShowControlPoints says.
        if (ShowControlPoints || selected)
        {
            for (int i = 0; i < m_ControlPointPositions.Length; i++)
            {
                Gizmos.DrawWireSphere(m_ControlPointPositions[i], kGizmoPointSize);
            }
        }
    }
}
