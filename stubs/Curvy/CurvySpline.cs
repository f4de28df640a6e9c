// Stand-in for Curvy 1.x's CurvySpline: control points are the child transforms (each with a CurvySplineSegment), segments are Linear, Catmull-Rom or Bezier in world space, cached as Granularity lines each; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurvySpline : CurvySplineBase
{
    /// <summary>When the editor draws the spline's gizmos (the studio's addition).</summary>
    public enum GizmoVisibility
    {
        Never,
        OnlySelected,
        Always
    }

    [SerializeField] CurvyInterpolation m_Interpolation = CurvyInterpolation.CatmullRom;
    [SerializeField] bool m_Closed;
    [SerializeField] bool m_AutoEndTangents = true;
    [SerializeField] CurvyOrientation m_Orientation = CurvyOrientation.Tangent;
    [SerializeField] CurvyInitialUpDefinition m_InitialUpVector = CurvyInitialUpDefinition.MinAxis;
    [SerializeField] bool m_SetControlPointRotation;
    [SerializeField] CurvyOrientationSwirl m_Swirl = CurvyOrientationSwirl.None;
    [SerializeField] float m_SwirlTurns;
    [SerializeField] int m_Granularity = 20;
    [SerializeField] bool m_AutoRefresh = true;
    [SerializeField] bool m_AutoRefreshLength = true;
    [SerializeField] bool m_AutoRefreshOrientation = true;
    [SerializeField] int m_UserValueSize;

    /// <summary>
    /// No code in this stub reads these fields, so they change nothing; Curvy's own gizmo drawing
    /// uses them to choose what the editor shows.
    /// </summary>
    public bool ShowApproximation;
    public GizmoVisibility ShowGizmos = GizmoVisibility.Always;
    public bool ShowOrientation = true;
    public bool ShowTangents;
    public bool ShowControlPoints = true;
    public bool ShowConnections = true;

    /// <summary>The studio's addition: when set, OnDisable leaves the spline initialised (its cached approximation stays in use).</summary>
    public bool skipDeinitialiseOnDisable;

    [NonSerialized] List<CurvySplineSegment> mControlPoints;
    [NonSerialized] readonly List<CurvySplineSegment> mSegments = new List<CurvySplineSegment>();
    [NonSerialized] int mSyncedChildCount = -1;
    [NonSerialized] bool mStructureDirty = true;
    [NonSerialized] bool mDirty;
    [NonSerialized] bool mLengthDone;
    [NonSerialized] bool mOrientationDone;
    [NonSerialized] Vector3[] mSnapshotPositions = new Vector3[0];
    [NonSerialized] Quaternion[] mSnapshotRotations = new Quaternion[0];

    #region Settings
    public CurvyInterpolation Interpolation
    {
        get { return m_Interpolation; }
        set { if (m_Interpolation != value) { m_Interpolation = value; SetStructureDirty(); } }
    }

    public bool Closed
    {
        get { return m_Closed; }
        set { if (m_Closed != value) { m_Closed = value; SetStructureDirty(); } }
    }

    /// <summary>Catmull-Rom only: when set, the first and last control points start and end the curve; when not, they only shape it.</summary>
    public bool AutoEndTangents
    {
        get { return m_AutoEndTangents; }
        set { if (m_AutoEndTangents != value) { m_AutoEndTangents = value; SetStructureDirty(); } }
    }

    public CurvyOrientation Orientation
    {
        get { return m_Orientation; }
        set { if (m_Orientation != value) { m_Orientation = value; SetOrientationDirty(); } }
    }

    public CurvyInitialUpDefinition InitialUpVector
    {
        get { return m_InitialUpVector; }
        set { if (m_InitialUpVector != value) { m_InitialUpVector = value; SetOrientationDirty(); } }
    }

    /// <summary>When set and the orientation is not taken from the control points, a refresh turns each control point to the spline's orientation there.</summary>
    public bool SetControlPointRotation
    {
        get { return m_SetControlPointRotation; }
        set { if (m_SetControlPointRotation != value) { m_SetControlPointRotation = value; SetOrientationDirty(); } }
    }

    public CurvyOrientationSwirl Swirl
    {
        get { return m_Swirl; }
        set { if (m_Swirl != value) { m_Swirl = value; SetOrientationDirty(); } }
    }

    public float SwirlTurns
    {
        get { return m_SwirlTurns; }
        set { if (m_SwirlTurns != value) { m_SwirlTurns = value; SetOrientationDirty(); } }
    }

    /// <summary>The number of approximation lines of each segment (at least 1).</summary>
    public int Granularity
    {
        get { return m_Granularity; }
        set
        {
            value = Mathf.Max(1, value);
            if (m_Granularity != value)
            {
                m_Granularity = value;
                mLengthDone = false;
                mOrientationDone = false;
                mDirty = true;
            }
        }
    }

    /// <summary>When set, Update refreshes the spline as soon as a control point has moved or turned.</summary>
    public bool AutoRefresh
    {
        get { return m_AutoRefresh; }
        set { m_AutoRefresh = value; }
    }

    public bool AutoRefreshLength
    {
        get { return m_AutoRefreshLength; }
        set { m_AutoRefreshLength = value; }
    }

    public bool AutoRefreshOrientation
    {
        get { return m_AutoRefreshOrientation; }
        set { m_AutoRefreshOrientation = value; }
    }

    /// <summary>The number of user values each control point holds.</summary>
    public int UserValueSize
    {
        get { return m_UserValueSize; }
        set { if (m_UserValueSize != value) { m_UserValueSize = Mathf.Max(0, value); SetStructureDirty(); } }
    }

    #endregion

    #region Control points and segments
    /// <summary>The control points in child order.</summary>
    public List<CurvySplineSegment> ControlPoints
    {
        get
        {
            EnsureStructure();
            return mControlPoints;
        }
    }

    public int ControlPointCount
    {
        get { return ControlPoints.Count; }
    }

    /// <summary>The control points that start a segment.</summary>
    public List<CurvySplineSegment> Segments
    {
        get
        {
            EnsureStructure();
            return mSegments;
        }
    }

    /// <summary>The number of segments.</summary>
    public int Count
    {
        get { return Segments.Count; }
    }

    /// <summary>The segment of that index.</summary>
    public CurvySplineSegment this[int idx]
    {
        get { return Segments[idx]; }
    }

    public static CurvySpline Create()
    {
        return new GameObject("Curvy Spline", typeof(CurvySpline)).GetComponent<CurvySpline>();
    }

    public CurvySplineSegment Add()
    {
        return Add(null, true);
    }

    public CurvySplineSegment Add(CurvySplineSegment insertAfter)
    {
        return Add(insertAfter, true);
    }

    /// <summary>Adds a control point after insertAfter (at the end when null): halfway to the next point, or on the point it follows.</summary>
    public CurvySplineSegment Add(CurvySplineSegment insertAfter, bool refresh)
    {
        List<CurvySplineSegment> cps = ControlPoints;
        if (insertAfter != null && insertAfter.Spline != this)
        {
            insertAfter = null;
        }
        CurvySplineSegment after = insertAfter != null ? insertAfter : (cps.Count > 0 ? cps[cps.Count - 1] : null);

        GameObject go = new GameObject("CP");
        go.layer = gameObject.layer;
        Transform t = go.transform;
        t.SetParent(Transform, false);
        CurvySplineSegment cp = go.AddComponent<CurvySplineSegment>();
        if (after != null)
        {
            CurvySplineSegment next = insertAfter != null ? after.NextControlPoint : null;
            t.position = next != null ? (after.Position + next.Position) * 0.5f : after.Position;
            t.rotation = after.Transform.rotation;
            t.SetSiblingIndex(after.Transform.GetSiblingIndex() + 1);
        }
        SetStructureDirty();
        RenameControlPoints();
        if (refresh)
        {
            RefreshImmediately();
        }
        return cp;
    }

    /// <summary>Adds control points at these world positions at the end, then refreshes.</summary>
    public CurvySplineSegment[] Add(params Vector3[] positions)
    {
        CurvySplineSegment[] result = new CurvySplineSegment[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            result[i] = Add(null, false);
            result[i].Position = positions[i];
        }
        RefreshImmediately();
        return result;
    }

    public void Delete(CurvySplineSegment controlPoint)
    {
        Delete(controlPoint, true);
    }

    /// <summary>Takes the control point off the spline at once (its connections cleared) and destroys its GameObject.</summary>
    public void Delete(CurvySplineSegment controlPoint, bool refreshSpline)
    {
        if (controlPoint == null || controlPoint.Spline != this)
        {
            return;
        }
        controlPoint.ClearConnections();
        controlPoint.Transform.SetParent(null, true);
        Destroy(controlPoint.gameObject);
        SetStructureDirty();
        RenameControlPoints();
        if (refreshSpline)
        {
            RefreshImmediately();
        }
    }

    /// <summary>Deletes every control point.</summary>
    public void Clear()
    {
        foreach (CurvySplineSegment cp in ControlPoints.ToArray())
        {
            Delete(cp, false);
        }
    }

    public CurvySplineSegment TFToSegment(float tf)
    {
        float localF;
        return TFToSegment(tf, out localF);
    }

    /// <summary>Each segment takes an equal share of TF: segment i covers i/Count to (i+1)/Count.</summary>
    public CurvySplineSegment TFToSegment(float tf, out float localF)
    {
        List<CurvySplineSegment> segs = Segments;
        localF = 0f;
        if (segs.Count == 0)
        {
            return null;
        }
        float f = Mathf.Clamp01(tf) * segs.Count;
        int idx = Mathf.Min((int)f, segs.Count - 1);
        localF = f - idx;
        return segs[idx];
    }

    public float SegmentToTF(CurvySplineSegment segment)
    {
        return SegmentToTF(segment, 0f);
    }

    /// <summary>The TF of localF on segment; a control point that starts no segment gives 1 past the last segment and 0 before the first.</summary>
    public float SegmentToTF(CurvySplineSegment segment, float localF)
    {
        List<CurvySplineSegment> segs = Segments;
        if (segment == null || segs.Count == 0)
        {
            return 0f;
        }
        int idx = segment.SegmentIndex;
        if (idx < 0)
        {
            return segment.ControlPointIndex > segs[segs.Count - 1].ControlPointIndex ? 1f : 0f;
        }
        return (idx + localF) / segs.Count;
    }

    public CurvySplineSegment DistanceToSegment(float distance)
    {
        float localDistance;
        return DistanceToSegment(distance, out localDistance);
    }

    public CurvySplineSegment DistanceToSegment(float distance, out float localDistance)
    {
        List<CurvySplineSegment> segs = Segments;
        localDistance = 0f;
        if (segs.Count == 0)
        {
            return null;
        }
        distance = Mathf.Clamp(distance, 0f, Length);
        int lo = 0;
        int hi = segs.Count - 1;
        while (lo < hi)
        {
            int mid = (lo + hi + 1) / 2;
            if (segs[mid].Distance <= distance)
            {
                lo = mid;
            }
            else
            {
                hi = mid - 1;
            }
        }
        localDistance = Mathf.Clamp(distance - segs[lo].Distance, 0f, segs[lo].Length);
        return segs[lo];
    }
    #endregion

    #region Queries
    public override Vector3 Interpolate(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.Interpolate(localF) : Fallback();
    }

    public override Vector3 InterpolateFast(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.InterpolateFast(localF) : Fallback();
    }

    public override Vector3 GetTangent(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.GetTangent(localF) : Vector3.forward;
    }

    public override Vector3 GetTangentFast(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.GetTangentFast(localF) : Vector3.forward;
    }

    public override Vector3 GetOrientationUpFast(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.GetOrientationUpFast(localF) : Vector3.up;
    }

    public override Vector3 InterpolateScale(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.InterpolateScale(localF) : Vector3.one;
    }

    public override Vector3 InterpolateUserValue(float tf, int index)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.InterpolateUserValue(localF, index) : Vector3.zero;
    }

    public override float TFToDistance(float tf)
    {
        float localF;
        CurvySplineSegment seg = TFToSegment(tf, out localF);
        return seg != null ? seg.Distance + seg.LocalFToDistance(localF) : 0f;
    }

    public override float DistanceToTF(float distance)
    {
        float localDistance;
        CurvySplineSegment seg = DistanceToSegment(distance, out localDistance);
        return seg != null ? SegmentToTF(seg, seg.DistanceToLocalF(localDistance)) : 0f;
    }

    /// <summary>Finds the nearest approximation line, then refines the TF on the exact curve around it.</summary>
    public override float GetNearestPointTF(Vector3 p)
    {
        List<CurvySplineSegment> segs = Segments;
        CurvySplineSegment best = null;
        float bestF = 0f;
        float bestSqr = float.MaxValue;
        for (int s = 0; s < segs.Count; s++)
        {
            Vector3[] approx = segs[s].Approximation;
            if (approx == null)
            {
                continue;
            }
            int g = approx.Length - 1;
            for (int i = 0; i < g; i++)
            {
                Vector3 a = approx[i];
                Vector3 ab = approx[i + 1] - a;
                float len2 = ab.sqrMagnitude;
                float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2) : 0f;
                float sqr = (a + ab * t - p).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = segs[s];
                    bestF = (i + t) / g;
                }
            }
        }
        if (best == null)
        {
            return 0f;
        }
        float step = 1f / (best.Approximation.Length - 1);
        float refined = Refine(best, p, bestF, step);
        // At a segment's end the nearest point may lie just inside the neighbouring segment.
        CurvySplineSegment other = refined >= 1f ? best.NextSegment : refined <= 0f ? best.PreviousSegment : null;
        if (other != null && other.Approximation != null)
        {
            float otherStart = refined >= 1f ? 0f : 1f;
            float otherF = Refine(other, p, otherStart, step);
            if ((other.Interpolate(otherF) - p).sqrMagnitude < (best.Interpolate(refined) - p).sqrMagnitude)
            {
                best = other;
                refined = otherF;
            }
        }
        return SegmentToTF(best, refined);
    }

    /// <summary>
    /// The localF of seg nearest to p near f: the root of (P(f) - p) . P'(f), bracketed from f's neighbouring approximation lines
    /// (widened while the nearest point lies further on) and found by bisection.
    /// </summary>
    static float Refine(CurvySplineSegment seg, Vector3 p, float f, float step)
    {
        float lo = Mathf.Max(0f, f - step);
        float hi = Mathf.Min(1f, f + step);
        while (lo > 0f && Slope(seg, p, lo) > 0f)
        {
            lo = Mathf.Max(0f, lo - step);
        }
        while (hi < 1f && Slope(seg, p, hi) < 0f)
        {
            hi = Mathf.Min(1f, hi + step);
        }
        if (Slope(seg, p, lo) >= 0f)
        {
            return lo;
        }
        if (Slope(seg, p, hi) <= 0f)
        {
            return hi;
        }
        for (int k = 0; k < 40 && hi - lo > 1e-7f; k++)
        {
            float mid = (lo + hi) * 0.5f;
            if (Slope(seg, p, mid) < 0f)
            {
                lo = mid;
            }
            else
            {
                hi = mid;
            }
        }
        return (lo + hi) * 0.5f;
    }

    /// <summary>Half the derivative of the squared distance from p to the exact curve of seg at localF.</summary>
    static float Slope(CurvySplineSegment seg, Vector3 p, float localF)
    {
        return Vector3.Dot(seg.Interpolate(localF) - p, seg.GetDerivative(localF));
    }

    public override Vector3[] GetApproximation()
    {
        List<Vector3> list = new List<Vector3>();
        List<CurvySplineSegment> segs = Segments;
        for (int s = 0; s < segs.Count; s++)
        {
            Vector3[] a = segs[s].Approximation;
            if (a == null)
            {
                continue;
            }
            int count = s == segs.Count - 1 ? a.Length : a.Length - 1;
            for (int i = 0; i < count; i++)
            {
                list.Add(a[i]);
            }
        }
        return list.ToArray();
    }

    Vector3 Fallback()
    {
        List<CurvySplineSegment> cps = ControlPoints;
        return cps.Count > 0 ? cps[0].Position : Transform.position;
    }
    #endregion

    #region Curve maths
    public static Vector3 CatmulRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float f)
    {
        float f2 = f * f;
        float f3 = f2 * f;
        return 0.5f * ((2f * p1) + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * f2 + (3f * p1 - p0 - 3f * p2 + p3) * f3);
    }

    public static Vector3 CatmulRomTangent(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float f)
    {
        return 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * f * f));
    }

    /// <summary>The cubic Bezier from p0 to p1 with handle points h0 (out of p0) and h1 (into p1).</summary>
    public static Vector3 Bezier(Vector3 p0, Vector3 h0, Vector3 h1, Vector3 p1, float f)
    {
        float u = 1f - f;
        return u * u * u * p0 + 3f * u * u * f * h0 + 3f * u * f * f * h1 + f * f * f * p1;
    }

    public static Vector3 BezierTangent(Vector3 p0, Vector3 h0, Vector3 h1, Vector3 p1, float f)
    {
        float u = 1f - f;
        return 3f * u * u * (h0 - p0) + 6f * u * f * (h1 - h0) + 3f * f * f * (p1 - h1);
    }
    #endregion

    #region Refresh
    public override void Refresh()
    {
        mDirty = true;
    }

    public override void RefreshImmediately(bool refreshLength, bool refreshOrientation, bool skipIfInitialized = false)
    {
        if (skipIfInitialized && mIsInitialized && !mDirty)
        {
            return;
        }
        SyncStructure();
        List<CurvySplineSegment> cps = mControlPoints;
        List<CurvySplineSegment> segs = mSegments;

        if (m_Interpolation == CurvyInterpolation.Bezier)
        {
            for (int i = 0; i < cps.Count; i++)
            {
                if (cps[i].AutoHandles)
                {
                    cps[i].SetAutoHandles();
                }
            }
        }
        for (int i = 0; i < cps.Count; i++)
        {
            if (cps[i].SegmentIndex < 0)
            {
                cps[i].ClearApproximation();
            }
        }
        bool fresh = false;
        for (int s = 0; s < segs.Count; s++)
        {
            fresh |= segs[s].RefreshApproximation(m_Granularity);
        }
        if (refreshLength || fresh || !mLengthDone)
        {
            float distance = 0f;
            for (int s = 0; s < segs.Count; s++)
            {
                segs[s].RefreshDistances(distance);
                distance += segs[s].Length;
            }
            mLength = distance;
            mLengthDone = true;
        }
        if (refreshOrientation || fresh || !mOrientationDone)
        {
            RefreshOrientation();
            mOrientationDone = true;
        }
        SyncConnections();
        TakeSnapshot();
        mDirty = false;
        mIsInitialized = true;
        RaiseOnRefresh();
    }

    void RefreshOrientation()
    {
        List<CurvySplineSegment> segs = mSegments;
        if (segs.Count == 0)
        {
            return;
        }
        Vector3 up = Vector3.up;
        Vector3 prevT = Vector3.zero;
        bool first = true;
        for (int s = 0; s < segs.Count; s++)
        {
            CurvySplineSegment seg = segs[s];
            CurvySplineSegment next = seg.NextControlPoint;
            Vector3[] tangents = seg.ApproximationT;
            Vector3[] ups = seg.ApproximationUp;
            for (int i = 0; i < ups.Length; i++)
            {
                Vector3 t = tangents[i];
                switch (m_Orientation)
                {
                    case CurvyOrientation.ControlPoints:
                        up = Quaternion.Slerp(seg.Transform.rotation, next.Transform.rotation, i / (float)(ups.Length - 1)) * Vector3.up;
                        break;
                    case CurvyOrientation.Tangent:
                        if (first)
                        {
                            up = m_InitialUpVector == CurvyInitialUpDefinition.ControlPoint ? seg.Transform.up : MinAxis(t);
                            if (Vector3.Cross(up, t).sqrMagnitude < 1e-8f)
                            {
                                up = MinAxis(t);
                            }
                        }
                        else
                        {
                            up = Quaternion.FromToRotation(prevT, t) * up;
                        }
                        break;
                    default:
                        up = Transform.up;
                        break;
                }
                ups[i] = Perpendicular(up, t);
                if (m_Orientation == CurvyOrientation.Tangent)
                {
                    up = ups[i];
                }
                prevT = t;
                first = false;
            }
        }

        if (m_Swirl != CurvyOrientationSwirl.None && m_SwirlTurns != 0f && mLength > 0f)
        {
            float segmentLength = mLength / segs.Count;
            for (int s = 0; s < segs.Count; s++)
            {
                CurvySplineSegment seg = segs[s];
                int g = seg.ApproximationUp.Length - 1;
                for (int i = 0; i <= g; i++)
                {
                    float distance = seg.Distance + seg.ApproximationDistances[i];
                    float turns;
                    switch (m_Swirl)
                    {
                        case CurvyOrientationSwirl.Segment:
                            turns = (s + i / (float)g) * m_SwirlTurns;
                            break;
                        case CurvyOrientationSwirl.AdaptiveSegment:
                            turns = distance / segmentLength * m_SwirlTurns;
                            break;
                        default:
                            turns = distance / mLength * m_SwirlTurns;
                            break;
                    }
                    seg.ApproximationUp[i] = Quaternion.AngleAxis(turns * 360f, seg.ApproximationT[i]) * seg.ApproximationUp[i];
                }
            }
        }

        if (m_SetControlPointRotation && m_Orientation != CurvyOrientation.ControlPoints)
        {
            for (int s = 0; s < segs.Count; s++)
            {
                CurvySplineSegment seg = segs[s];
                seg.Transform.rotation = LookRotation(seg.ApproximationT[0], seg.ApproximationUp[0]);
            }
            CurvySplineSegment last = segs[segs.Count - 1];
            CurvySplineSegment end = last.NextControlPoint;
            if (end != null && end.SegmentIndex < 0)
            {
                int g = last.ApproximationT.Length - 1;
                end.Transform.rotation = LookRotation(last.ApproximationT[g], last.ApproximationUp[g]);
            }
        }
    }

    /// <summary>The unit vector of up at right angles to the unit tangent t (up itself when the two are parallel).</summary>
    static Vector3 Perpendicular(Vector3 up, Vector3 t)
    {
        Vector3 u = up - Vector3.Dot(up, t) * t;
        return u.sqrMagnitude > 1e-10f ? u.normalized : up.normalized;
    }

    /// <summary>The world axis least aligned with t (Y first on ties), made perpendicular to t.</summary>
    static Vector3 MinAxis(Vector3 t)
    {
        float x = Mathf.Abs(t.x);
        float y = Mathf.Abs(t.y);
        float z = Mathf.Abs(t.z);
        Vector3 axis = y <= x && y <= z ? Vector3.up : x <= z ? Vector3.right : Vector3.forward;
        return Perpendicular(axis, t);
    }

    /// <summary>Moves or turns the other end of each synchronising connection this spline's points own.</summary>
    void SyncConnections()
    {
        for (int i = 0; i < mControlPoints.Count; i++)
        {
            CurvyConnection con = mControlPoints[i].Connection;
            if (con == null || con.Sync == CurvyConnection.SyncMode.NoSync)
            {
                continue;
            }
            CurvySplineSegment other = con.Other;
            bool moved = false;
            if ((con.Sync == CurvyConnection.SyncMode.SyncPos || con.Sync == CurvyConnection.SyncMode.SyncPosAndRot) && other.Position != con.Owner.Position)
            {
                other.Position = con.Owner.Position;
                moved = true;
            }
            if ((con.Sync == CurvyConnection.SyncMode.SyncRot || con.Sync == CurvyConnection.SyncMode.SyncPosAndRot) && other.Transform.rotation != con.Owner.Transform.rotation)
            {
                other.Transform.rotation = con.Owner.Transform.rotation;
                moved = true;
            }
            if (moved && other.Spline != null && other.Spline != this)
            {
                other.Spline.Refresh();
            }
        }
    }

    void TakeSnapshot()
    {
        int n = mControlPoints.Count;
        if (mSnapshotPositions.Length != n)
        {
            mSnapshotPositions = new Vector3[n];
            mSnapshotRotations = new Quaternion[n];
        }
        for (int i = 0; i < n; i++)
        {
            mSnapshotPositions[i] = mControlPoints[i].Transform.position;
            mSnapshotRotations[i] = mControlPoints[i].Transform.rotation;
        }
    }

    bool HasMoved()
    {
        List<CurvySplineSegment> cps = ControlPoints;
        if (cps.Count != mSnapshotPositions.Length)
        {
            return true;
        }
        for (int i = 0; i < cps.Count; i++)
        {
            if (cps[i].Transform.position != mSnapshotPositions[i] || cps[i].Transform.rotation != mSnapshotRotations[i])
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        if (!mIsInitialized || mDirty || mStructureDirty)
        {
            RefreshImmediately();
        }
        else if (m_AutoRefresh && HasMoved())
        {
            RefreshImmediately(m_AutoRefreshLength, m_AutoRefreshOrientation);
        }
    }

    void OnDisable()
    {
        if (!skipDeinitialiseOnDisable)
        {
            mIsInitialized = false;
        }
    }
    #endregion

    #region Structure
    void SetStructureDirty()
    {
        mStructureDirty = true;
        mLengthDone = false;
        mOrientationDone = false;
        mDirty = true;
    }

    void SetOrientationDirty()
    {
        mOrientationDone = false;
        mDirty = true;
    }

    internal void EnsureStructure()
    {
        if (mStructureDirty || mControlPoints == null || Transform.childCount != mSyncedChildCount)
        {
            SyncStructure();
        }
    }

    /// <summary>Reads the control points from the children and works out which of them start a segment.</summary>
    void SyncStructure()
    {
        if (mControlPoints == null)
        {
            mControlPoints = new List<CurvySplineSegment>();
        }
        mControlPoints.Clear();
        mSegments.Clear();
        Transform t = Transform;
        for (int i = 0; i < t.childCount; i++)
        {
            CurvySplineSegment cp = t.GetChild(i).GetComponent<CurvySplineSegment>();
            if (cp != null)
            {
                cp.mControlPointIndex = mControlPoints.Count;
                cp.mSegmentIndex = -1;
                cp.SetUserValueSize(m_UserValueSize);
                mControlPoints.Add(cp);
            }
        }
        mSyncedChildCount = t.childCount;
        mStructureDirty = false;

        int n = mControlPoints.Count;
        int first = 0;
        int last;
        if (n < 2)
        {
            last = -1;
        }
        else if (m_Closed)
        {
            last = n - 1;
        }
        else if (m_Interpolation == CurvyInterpolation.CatmullRom && !m_AutoEndTangents)
        {
            first = 1;
            last = n - 3;
        }
        else
        {
            last = n - 2;
        }
        for (int i = first; i <= last; i++)
        {
            mControlPoints[i].mSegmentIndex = mSegments.Count;
            mSegments.Add(mControlPoints[i]);
        }
    }

    /// <summary>Names the control points CP0000, CP0001, ... in order.</summary>
    void RenameControlPoints()
    {
        List<CurvySplineSegment> cps = ControlPoints;
        for (int i = 0; i < cps.Count; i++)
        {
            cps[i].gameObject.name = "CP" + i.ToString("D4");
        }
    }
    #endregion
}
