/*
 * Builds open splines that are oriented by their control points, optionally copying another
 * spline's properties. It also walks from a spline to the track reference that owns it and on to
 * that reference's owning track. GetCachedFromTrack asks that track for a cached copy only when
 * both owners exist and the track reports an instance; otherwise it returns null.
 */
using UnityEngine;

// Used as the main wrapper class for splines created by TrackRef'f
public class TrackRefSpline : SplineTBase<TrackRefBase>
{
    // static create method
    public static TrackRefSpline Create()
    {
        GameObject g = new GameObject("laneSpline", typeof(TrackRefSpline));
        TrackRefSpline s = g.GetComponent<TrackRefSpline>();
        s.Closed = false;
        s.Orientation = CurvyOrientation.ControlPoints;
        s.Granularity = 3;
        return s;
    }

    // create a straight spline with two control points
    public static TrackRefSpline CreateDefault()
    {
        var s = Create();
        s.Add(new Vector3(0, 0, 0), new Vector3(0, 0, 10));
        return s;
    }

    public static TrackRefSpline Create(CurvySpline toCopyFrom)
    {
        var s = Create();

        // A null or destroyed source leaves the new spline with its defaults.
        if (toCopyFrom)
            CurvySpline_CopyProperties.CopyPropertiesFrom(s, toCopyFrom, true);

        return s;
    }

    public static TrackRefSpline Create(TrackRefSpline toCopyFrom)
    {
        if (toCopyFrom)
        {
            // The cast selects the CurvySpline overload; without it this call would resolve back
            // to this same method.
            var t = TrackRefSpline.Create((CurvySpline)toCopyFrom);
            return t;
        }
        else
        {
            return TrackRefSpline.Create();
        }
    }

    public ICurvyBaked GetCachedFromTrack()
    {
        if (owner && owner.owner && owner.owner.HasInstance())
        {
            return owner.owner.GetCachedSpline((CurvySpline)this);
        }
        return null;
    }

    public TrackRefBase GetTrackReference()
    {
        return owner;
    }

    public TrackBase GetTrackInstance()
    {
        if (owner)
            return owner.owner;

        return null;
    }
}
