// Stand-in for Curvy 1.x's CurvySplineSegment: a control point (a child of its spline), the segment it starts with its cached approximation in world space, and its connections.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurvySplineSegment : MonoBehaviour
{
    /// <summary>Bezier handles, offsets from the point in the spline's local space.</summary>
    [SerializeField] Vector3 m_HandleIn = new Vector3(-1f, 0f, 0f);
    [SerializeField] Vector3 m_HandleOut = new Vector3(1f, 0f, 0f);
    public bool AutoHandles = true;
    public float AutoHandleDistance = 0.39f;

    public Vector3[] UserValues = new Vector3[0];

    [SerializeField] internal CurvySplineSegment m_ConnectedTo;
    [SerializeField] internal CurvyConnection.HeadingMode m_ConnectionHeading = CurvyConnection.HeadingMode.Sharp;
    [SerializeField] internal CurvyConnection.SyncMode m_ConnectionSync = CurvyConnection.SyncMode.NoSync;
    [SerializeField] List<CurvySplineSegment> m_ConnectedBy = new List<CurvySplineSegment>();

    /// <summary>Granularity + 1 points from the start (localF 0) to the end (localF 1) of the segment, world space.</summary>
    [NonSerialized] public Vector3[] Approximation;
    /// <summary>The normalised tangents at the approximation points.</summary>
    [NonSerialized] public Vector3[] ApproximationT;
    /// <summary>The normalised up vectors at the approximation points.</summary>
    [NonSerialized] public Vector3[] ApproximationUp;
    /// <summary>The distance of each approximation point from the segment's start.</summary>
    [NonSerialized] public float[] ApproximationDistances;

    [NonSerialized] internal int mControlPointIndex = -1;
    [NonSerialized] internal int mSegmentIndex = -1;
    [NonSerialized] float mLength;
    [NonSerialized] float mDistance;
    [NonSerialized] CurvySpline mSpline;
    [NonSerialized] Transform mTransform;
    [NonSerialized] CurvyConnection mConnection;

    public Transform Transform
    {
        get
        {
            if (mTransform == null)
            {
                mTransform = transform;
            }
            return mTransform;
        }
    }

    /// <summary>The spline this control point is a child of.</summary>
    public CurvySpline Spline
    {
        get
        {
            Transform parent = Transform.parent;
            if (parent == null)
            {
                mSpline = null;
            }
            else if (mSpline == null || mSpline.Transform != parent)
            {
                mSpline = parent.GetComponent<CurvySpline>();
            }
            return mSpline;
        }
    }

    /// <summary>The world position.</summary>
    public Vector3 Position
    {
        get { return Transform.position; }
        set { Transform.position = value; }
    }

    public int ControlPointIndex
    {
        get
        {
            CurvySpline spline = Spline;
            if (spline == null)
            {
                return -1;
            }
            spline.EnsureStructure();
            return mControlPointIndex;
        }
    }

    /// <summary>The index among the spline's segments, -1 for a control point that starts no segment.</summary>
    public int SegmentIndex
    {
        get
        {
            CurvySpline spline = Spline;
            if (spline == null)
            {
                return -1;
            }
            spline.EnsureStructure();
            return mSegmentIndex;
        }
    }

    public bool IsValidSegment
    {
        get { return SegmentIndex >= 0; }
    }

    /// <summary>The next control point of the spline (the first after the last when closed).</summary>
    public CurvySplineSegment NextControlPoint
    {
        get
        {
            CurvySpline spline = Spline;
            if (spline == null)
            {
                return null;
            }
            List<CurvySplineSegment> cps = spline.ControlPoints;
            int i = mControlPointIndex;
            if (i + 1 < cps.Count)
            {
                return cps[i + 1];
            }
            return spline.Closed && cps.Count > 1 ? cps[0] : null;
        }
    }

    public CurvySplineSegment PreviousControlPoint
    {
        get
        {
            CurvySpline spline = Spline;
            if (spline == null)
            {
                return null;
            }
            List<CurvySplineSegment> cps = spline.ControlPoints;
            int i = mControlPointIndex;
            if (i > 0)
            {
                return cps[i - 1];
            }
            return spline.Closed && cps.Count > 1 ? cps[cps.Count - 1] : null;
        }
    }

    public CurvySplineSegment NextSegment
    {
        get
        {
            CurvySplineSegment next = NextControlPoint;
            return next != null && next.IsValidSegment ? next : null;
        }
    }

    public CurvySplineSegment PreviousSegment
    {
        get
        {
            CurvySplineSegment prev = PreviousControlPoint;
            return prev != null && prev.IsValidSegment ? prev : null;
        }
    }

    /// <summary>The segment's length, from the approximation.</summary>
    public float Length
    {
        get { return mLength; }
    }

    /// <summary>The distance of the segment's start from the spline's start.</summary>
    public float Distance
    {
        get { return mDistance; }
    }

    #region Bezier handles
    public Vector3 HandleIn
    {
        get { return m_HandleIn; }
        set { m_HandleIn = value; }
    }

    public Vector3 HandleOut
    {
        get { return m_HandleOut; }
        set { m_HandleOut = value; }
    }

    public Vector3 HandleInPosition
    {
        get { return Position + SplineVector(m_HandleIn); }
        set { m_HandleIn = SplineInverseVector(value - Position); }
    }

    public Vector3 HandleOutPosition
    {
        get { return Position + SplineVector(m_HandleOut); }
        set { m_HandleOut = SplineInverseVector(value - Position); }
    }

    /// <summary>Points the handles along the line from the previous to the next point, each AutoHandleDistance of the way to its neighbour.</summary>
    public void SetAutoHandles()
    {
        Vector3 p0 = GetPrevPosition();
        Vector3 p1 = Position;
        Vector3 p2 = GetNextPosition();
        Vector3 dir = (p2 - p0).normalized;
        HandleInPosition = p1 - dir * ((p1 - p0).magnitude * AutoHandleDistance);
        HandleOutPosition = p1 + dir * ((p2 - p1).magnitude * AutoHandleDistance);
    }

    Vector3 SplineVector(Vector3 v)
    {
        CurvySpline spline = Spline;
        return spline != null ? spline.Transform.TransformVector(v) : v;
    }

    Vector3 SplineInverseVector(Vector3 v)
    {
        CurvySpline spline = Spline;
        return spline != null ? spline.Transform.InverseTransformVector(v) : v;
    }
    #endregion

    #region Neighbour positions
    /// <summary>The position before this point: the previous point's, past an open start the one a headed connection leads to, else this point's own.</summary>
    public Vector3 GetPrevPosition()
    {
        CurvySplineSegment prev = PreviousControlPoint;
        if (prev != null)
        {
            return prev.Position;
        }
        CurvySplineSegment beyond = GetBeyond(false);
        return beyond != null ? beyond.Position : Position;
    }

    /// <summary>The position after this point: the next point's, past an open end the one a headed connection leads to, else this point's own.</summary>
    public Vector3 GetNextPosition()
    {
        CurvySplineSegment next = NextControlPoint;
        if (next != null)
        {
            return next.Position;
        }
        CurvySplineSegment beyond = GetBeyond(true);
        return beyond != null ? beyond.Position : Position;
    }

    /// <summary>
    /// The control point that continues the curve past this open end through a connection whose heading is not Sharp. From the owner's
    /// side the heading names the counterpart's neighbour (Plus its next, Minus its previous); from the connected side the curve runs
    /// back into the owner's spline, to the owner's neighbour it was approached from.
    /// </summary>
    CurvySplineSegment GetBeyond(bool forward)
    {
        CurvyConnection con = Connection;
        if (con != null && con.Heading != CurvyConnection.HeadingMode.Sharp)
        {
            return con.Heading == CurvyConnection.HeadingMode.Plus ? con.Other.NextControlPoint : con.Other.PreviousControlPoint;
        }
        List<CurvySplineSegment> by = ConnectedBy;
        for (int i = 0; i < by.Count; i++)
        {
            CurvyConnection.HeadingMode heading = by[i].m_ConnectionHeading;
            if (heading == CurvyConnection.HeadingMode.Sharp || (heading == CurvyConnection.HeadingMode.Plus) == forward)
            {
                continue;
            }
            CurvySplineSegment owner = by[i];
            return owner.NextControlPoint == null ? owner.PreviousControlPoint : owner.PreviousControlPoint == null ? owner.NextControlPoint : owner.PreviousControlPoint;
        }
        return null;
    }
    #endregion

    #region Connections
    /// <summary>The connection this point owns, or null.</summary>
    public CurvyConnection Connection
    {
        get
        {
            if (m_ConnectedTo == null)
            {
                return null;
            }
            if (mConnection == null)
            {
                mConnection = new CurvyConnection(this);
            }
            return mConnection;
        }
    }

    /// <summary>The points whose connection leads to this point.</summary>
    public List<CurvySplineSegment> ConnectedBy
    {
        get
        {
            for (int i = m_ConnectedBy.Count - 1; i >= 0; i--)
            {
                if (m_ConnectedBy[i] == null || m_ConnectedBy[i].m_ConnectedTo != this)
                {
                    m_ConnectedBy.RemoveAt(i);
                }
            }
            return m_ConnectedBy;
        }
    }

    /// <summary>The connection this point owns, else the first one that leads to it, else null.</summary>
    public CurvyConnection ConnectionAny
    {
        get
        {
            CurvyConnection con = Connection;
            if (con != null)
            {
                return con;
            }
            List<CurvySplineSegment> by = ConnectedBy;
            return by.Count > 0 ? by[0].Connection : null;
        }
    }

    /// <summary>Connects this point to target (dropping this point's former connection); both splines refresh.</summary>
    public CurvyConnection ConnectTo(CurvySplineSegment target, CurvyConnection.HeadingMode heading, CurvyConnection.SyncMode sync)
    {
        if (Connection != null)
        {
            Connection.Disconnect();
        }
        if (target == null || target == this)
        {
            return null;
        }
        m_ConnectedTo = target;
        m_ConnectionHeading = heading;
        m_ConnectionSync = sync;
        if (!target.m_ConnectedBy.Contains(this))
        {
            target.m_ConnectedBy.Add(this);
        }
        RefreshSplines(target);
        return Connection;
    }

    /// <summary>Drops the connection this point owns and every connection that leads to it.</summary>
    public void ClearConnections()
    {
        if (Connection != null)
        {
            Connection.Disconnect();
        }
        foreach (CurvySplineSegment by in ConnectedBy.ToArray())
        {
            if (by.Connection != null)
            {
                by.Connection.Disconnect();
            }
        }
    }

    internal void DropConnection()
    {
        CurvySplineSegment target = m_ConnectedTo;
        m_ConnectedTo = null;
        if (target != null)
        {
            target.m_ConnectedBy.Remove(this);
        }
        RefreshSplines(target);
    }

    void RefreshSplines(CurvySplineSegment target)
    {
        if (Spline != null)
        {
            Spline.Refresh();
        }
        if (target != null && target.Spline != null)
        {
            target.Spline.Refresh();
        }
    }

    /// <summary>Where a walker goes past this open end: the connected point and the direction to go on in there (the owner's heading, else away from an end, else on as before).</summary>
    public CurvySplineSegment GetFollowUp(int direction, out int newDirection)
    {
        newDirection = direction;
        CurvySplineSegment target = null;
        CurvyConnection.HeadingMode heading = CurvyConnection.HeadingMode.Sharp;
        if (Connection != null)
        {
            target = Connection.Other;
            heading = Connection.Heading;
        }
        else if (ConnectedBy.Count > 0)
        {
            target = ConnectedBy[0];
        }
        if (target == null)
        {
            return null;
        }
        if (heading != CurvyConnection.HeadingMode.Sharp)
        {
            newDirection = (int)heading;
        }
        else if (target.PreviousControlPoint == null)
        {
            newDirection = 1;
        }
        else if (target.NextControlPoint == null)
        {
            newDirection = -1;
        }
        return target;
    }
    #endregion

    #region Segment maths
    /// <summary>The exact position at localF (0..1) on this segment, world space.</summary>
    public Vector3 Interpolate(float localF)
    {
        CurvySplineSegment next = NextControlPoint;
        if (next == null)
        {
            return Position;
        }
        localF = Mathf.Clamp01(localF);
        switch (Spline.Interpolation)
        {
            case CurvyInterpolation.CatmullRom:
                return CurvySpline.CatmulRom(GetPrevPosition(), Position, next.Position, next.GetNextPosition(), localF);
            case CurvyInterpolation.Bezier:
                return CurvySpline.Bezier(Position, HandleOutPosition, next.HandleInPosition, next.Position, localF);
            default:
                return Vector3.Lerp(Position, next.Position, localF);
        }
    }

    /// <summary>The normalised exact tangent at localF.</summary>
    public Vector3 GetTangent(float localF)
    {
        CurvySplineSegment next = NextControlPoint;
        if (next == null)
        {
            return Vector3.forward;
        }
        Vector3 d = GetDerivative(localF);
        if (d.sqrMagnitude < 1e-12f)
        {
            d = next.Position - Position;
        }
        return d.sqrMagnitude < 1e-12f ? Vector3.forward : d.normalized;
    }

    /// <summary>The derivative of the exact position by localF.</summary>
    internal Vector3 GetDerivative(float localF)
    {
        CurvySplineSegment next = NextControlPoint;
        if (next == null)
        {
            return Vector3.zero;
        }
        localF = Mathf.Clamp01(localF);
        switch (Spline.Interpolation)
        {
            case CurvyInterpolation.CatmullRom:
                return CurvySpline.CatmulRomTangent(GetPrevPosition(), Position, next.Position, next.GetNextPosition(), localF);
            case CurvyInterpolation.Bezier:
                return CurvySpline.BezierTangent(Position, HandleOutPosition, next.HandleInPosition, next.Position, localF);
            default:
                return next.Position - Position;
        }
    }

    /// <summary>The position at localF read from the approximation lines.</summary>
    public Vector3 InterpolateFast(float localF)
    {
        if (Approximation == null)
        {
            return Interpolate(localF);
        }
        int i;
        float frac;
        ApproximationIndex(localF, out i, out frac);
        return Vector3.Lerp(Approximation[i], Approximation[i + 1], frac);
    }

    public Vector3 GetTangentFast(float localF)
    {
        if (ApproximationT == null)
        {
            return GetTangent(localF);
        }
        int i;
        float frac;
        ApproximationIndex(localF, out i, out frac);
        Vector3 t = Vector3.Lerp(ApproximationT[i], ApproximationT[i + 1], frac);
        return t.sqrMagnitude < 1e-12f ? ApproximationT[i] : t.normalized;
    }

    public Vector3 GetOrientationUpFast(float localF)
    {
        if (ApproximationUp == null)
        {
            return Vector3.up;
        }
        int i;
        float frac;
        ApproximationIndex(localF, out i, out frac);
        Vector3 u = Vector3.Lerp(ApproximationUp[i], ApproximationUp[i + 1], frac);
        return u.sqrMagnitude < 1e-12f ? ApproximationUp[i] : u.normalized;
    }

    public Quaternion GetOrientationFast(float localF)
    {
        return CurvySplineBase.LookRotation(GetTangentFast(localF), GetOrientationUpFast(localF));
    }

    public Vector3 InterpolateScale(float localF)
    {
        CurvySplineSegment next = NextControlPoint;
        return next != null ? Vector3.Lerp(Transform.localScale, next.Transform.localScale, localF) : Transform.localScale;
    }

    public Vector3 InterpolateUserValue(float localF, int index)
    {
        CurvySplineSegment next = NextControlPoint;
        Vector3 a = index >= 0 && index < UserValues.Length ? UserValues[index] : Vector3.zero;
        if (next == null)
        {
            return a;
        }
        Vector3 b = index >= 0 && index < next.UserValues.Length ? next.UserValues[index] : Vector3.zero;
        return Vector3.Lerp(a, b, localF);
    }

    public float LocalFToTF(float localF)
    {
        CurvySpline spline = Spline;
        return spline != null ? spline.SegmentToTF(this, localF) : 0f;
    }

    /// <summary>The distance from the segment's start to localF, along the approximation.</summary>
    public float LocalFToDistance(float localF)
    {
        if (ApproximationDistances == null)
        {
            return 0f;
        }
        int i;
        float frac;
        ApproximationIndex(localF, out i, out frac);
        return Mathf.Lerp(ApproximationDistances[i], ApproximationDistances[i + 1], frac);
    }

    /// <summary>The localF at that distance from the segment's start, along the approximation.</summary>
    public float DistanceToLocalF(float localDistance)
    {
        float[] d = ApproximationDistances;
        if (d == null || d.Length < 2)
        {
            return 0f;
        }
        int g = d.Length - 1;
        if (localDistance <= 0f)
        {
            return 0f;
        }
        if (localDistance >= d[g])
        {
            return 1f;
        }
        int lo = 0;
        int hi = g - 1;
        while (lo < hi)
        {
            int mid = (lo + hi + 1) / 2;
            if (d[mid] <= localDistance)
            {
                lo = mid;
            }
            else
            {
                hi = mid - 1;
            }
        }
        float span = d[lo + 1] - d[lo];
        float frac = span > 0f ? (localDistance - d[lo]) / span : 0f;
        return (lo + frac) / g;
    }

    void ApproximationIndex(float localF, out int i, out float frac)
    {
        int g = Approximation != null ? Approximation.Length - 1 : ApproximationDistances.Length - 1;
        float x = Mathf.Clamp01(localF) * g;
        i = Mathf.Min((int)x, g - 1);
        frac = x - i;
    }

    /// <summary>Samples the segment at granularity + 1 points; true when the arrays were new (so lengths and up vectors must follow).</summary>
    internal bool RefreshApproximation(int granularity)
    {
        bool fresh = false;
        if (Approximation == null || Approximation.Length != granularity + 1)
        {
            Approximation = new Vector3[granularity + 1];
            ApproximationT = new Vector3[granularity + 1];
            ApproximationUp = new Vector3[granularity + 1];
            ApproximationDistances = new float[granularity + 1];
            fresh = true;
        }
        for (int i = 0; i <= granularity; i++)
        {
            float f = i / (float)granularity;
            Approximation[i] = Interpolate(f);
            ApproximationT[i] = GetTangent(f);
        }
        return fresh;
    }

    internal void RefreshDistances(float distance)
    {
        mDistance = distance;
        float length = 0f;
        ApproximationDistances[0] = 0f;
        for (int i = 1; i < Approximation.Length; i++)
        {
            length += (Approximation[i] - Approximation[i - 1]).magnitude;
            ApproximationDistances[i] = length;
        }
        mLength = length;
    }

    internal void ClearApproximation()
    {
        Approximation = null;
        ApproximationT = null;
        ApproximationUp = null;
        ApproximationDistances = null;
        mLength = 0f;
        mDistance = 0f;
    }

    internal void SetUserValueSize(int size)
    {
        if (UserValues == null)
        {
            UserValues = new Vector3[size];
        }
        else if (UserValues.Length != size)
        {
            Array.Resize(ref UserValues, size);
        }
    }
    #endregion
}
