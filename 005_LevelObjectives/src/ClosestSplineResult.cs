/*
 * Result of a nearest-spline search; a default value has no spline, so HasResult is false.
 */
using UnityEngine;

public struct ClosestSplineResult
{
    public TrackRefSpline spline;

    public float tf;

    public float distanceSqToSpline;

    public bool HasResult()
    {
        return spline != null;
    }
}
