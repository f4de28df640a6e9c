// Stand-in for Curvy's CurvySplineBase: the spline queries by TF (0..1 over the whole spline) and by distance, in world space.
using System;
using UnityEngine;

public abstract class CurvySplineBase : MonoBehaviour
{
    /// <summary>Raised at the end of each refresh.</summary>
    public event CurvySplineEventHandler OnRefresh;

    [NonSerialized] protected bool mIsInitialized;
    [NonSerialized] protected float mLength;
    [NonSerialized] Transform mTransform;

    /// <summary>True once the spline has been refreshed (and not deinitialised by OnDisable since).</summary>
    public bool IsInitialized
    {
        get { return mIsInitialized; }
    }

    /// <summary>The length in world units, from the approximation.</summary>
    public float Length
    {
        get { return mLength; }
    }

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

    /// <summary>Refreshes at the next Update.</summary>
    public abstract void Refresh();

    public void RefreshImmediately()
    {
        RefreshImmediately(true, true, false);
    }

    public abstract void RefreshImmediately(bool refreshLength, bool refreshOrientation, bool skipIfInitialized = false);

    /// <summary>The exact position at tf.</summary>
    public abstract Vector3 Interpolate(float tf);

    /// <summary>The position at tf read from the cached approximation.</summary>
    public abstract Vector3 InterpolateFast(float tf);

    /// <summary>The normalised exact tangent at tf.</summary>
    public abstract Vector3 GetTangent(float tf);

    /// <summary>The normalised tangent at tf read from the cached approximation.</summary>
    public abstract Vector3 GetTangentFast(float tf);

    /// <summary>The normalised up vector at tf read from the cached approximation.</summary>
    public abstract Vector3 GetOrientationUpFast(float tf);

    /// <summary>The control points' local scales, interpolated linearly over the segment at tf.</summary>
    public abstract Vector3 InterpolateScale(float tf);

    /// <summary>The control points' user value of that index, interpolated linearly over the segment at tf.</summary>
    public abstract Vector3 InterpolateUserValue(float tf, int index);

    public abstract float TFToDistance(float tf);

    public abstract float DistanceToTF(float distance);

    /// <summary>The TF of the point of the spline nearest to p (world space).</summary>
    public abstract float GetNearestPointTF(Vector3 p);

    /// <summary>All approximation points, in order, each joint once.</summary>
    public abstract Vector3[] GetApproximation();

    /// <summary>Looks along the tangent with the spline's up vector, both read from the cached approximation.</summary>
    public virtual Quaternion GetOrientationFast(float tf)
    {
        return LookRotation(GetTangentFast(tf), GetOrientationUpFast(tf));
    }

    public Vector3 InterpolateByDistance(float distance)
    {
        return Interpolate(DistanceToTF(distance));
    }

    /// <summary>Moves tf by tfDistance in direction, clamped, and returns the exact position there.</summary>
    public Vector3 Move(ref float tf, ref int direction, float tfDistance, CurvyClamping clamping)
    {
        tf = ClampValue(tf + tfDistance * direction, ref direction, clamping, 1f);
        return Interpolate(tf);
    }

    public Vector3 MoveFast(ref float tf, ref int direction, float tfDistance, CurvyClamping clamping)
    {
        tf = ClampValue(tf + tfDistance * direction, ref direction, clamping, 1f);
        return InterpolateFast(tf);
    }

    /// <summary>Moves tf by distance world units in direction, clamped, and returns the exact position there.</summary>
    public Vector3 MoveBy(ref float tf, ref int direction, float distance, CurvyClamping clamping)
    {
        float d = ClampValue(TFToDistance(tf) + distance * direction, ref direction, clamping, Length);
        tf = DistanceToTF(d);
        return Interpolate(tf);
    }

    public Vector3 MoveByFast(ref float tf, ref int direction, float distance, CurvyClamping clamping)
    {
        float d = ClampValue(TFToDistance(tf) + distance * direction, ref direction, clamping, Length);
        tf = DistanceToTF(d);
        return InterpolateFast(tf);
    }

    protected void RaiseOnRefresh()
    {
        if (OnRefresh != null)
        {
            OnRefresh(this);
        }
    }

    /// <summary>Brings value into 0..max as clamping says; PingPong turns direction at each bounce.</summary>
    internal static float ClampValue(float value, ref int direction, CurvyClamping clamping, float max)
    {
        if (max <= 0f)
        {
            return 0f;
        }
        switch (clamping)
        {
            case CurvyClamping.Loop:
                if (value < 0f || value > max)
                {
                    value = Mathf.Repeat(value, max);
                }
                return value;
            case CurvyClamping.PingPong:
                if (value < 0f || value > max)
                {
                    int bounces = Mathf.Abs(Mathf.FloorToInt(value / max));
                    float m = Mathf.Repeat(value, 2f * max);
                    value = m <= max ? m : 2f * max - m;
                    if (bounces % 2 == 1)
                    {
                        direction = -direction;
                    }
                }
                return value;
            default:
                return Mathf.Clamp(value, 0f, max);
        }
    }

    internal static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        if (forward.sqrMagnitude < 1e-12f)
        {
            return Quaternion.identity;
        }
        return Quaternion.LookRotation(forward, up);
    }
}
