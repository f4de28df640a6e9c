using System;
using System.Collections.Generic;
using UnityEngine;

// TrackRefConnectionPoints act as wrapper classes around splines..
// TrackRefs contain TrackRefConnectionPoints as inputs or outputs.

// TrackRefConnectionPoints add the idea of only being able to connect to exactly one (1) other TrackRefConnectionPoint at a time.
// in other words, they cannot be "multiplexed".

public class TrackRefConnectionPoint : MonoBehaviour
{
    // Unique within spline - index of this connection
    public int connectionId = 0;

    // used by node layer - are we checking the "Output" type track layers or the "Input" type track layers?
    public TrackConnectionDirection direction;

    // how our two ports will connect
    public CurvySplineSegment alignmentSplineCP;

    // multiple control points, one for each lane.  this was a design decision so that a single connection point
    // can have multiple lanes without having to replicate control points all over the place.
    public List<CurvySplineSegment> laneCPs = new List<CurvySplineSegment>();

    // saves recursive instantiation and destruction of both ends of the connection.
    [HideInInspector]
    public TrackRefConnectionPoint other; // the other end of the connection, only applies to TrackRefConnectionPoints than are outputs, but will be filled in on both ends.

    /// <summary>
    /// Connection points are not copied for instances; the control points act as the connection
    /// points there.
    /// </summary>
    public TrackRefBase owner;      // the owner, either a TrackRef instance or a TrackRef reference


    public void Setup(TrackRefBase owner, TrackConnectionDirection direction, int id)
    {
        this.owner = owner;
        this.direction = direction;
        this.connectionId = id;

        UpdateName();
    }

    public void UpdateName()
    {
        // The name encodes the direction and the id, for example "out_2"; it must be refreshed
        // whenever connectionId changes.
        gameObject.name = (direction == TrackConnectionDirection.Input ? "in" : "out") + "_" + connectionId;
    }

    public int laneCount { get { return laneCPs.Count; } }

    public TrackRefSpline GetLane(int i)
    {
        // The cast assumes the lane's spline is a TrackRefSpline; any other spline type throws.
        return laneCPs[i] == null ? null : (TrackRefSpline)laneCPs[i].Spline;
    }

    public TrackRefSpline GetAlignment()
    {
        return alignmentSplineCP == null ? null : (TrackRefSpline)alignmentSplineCP.Spline;
    }

    // if includeCache is true, foundSplines might include the splines created by other TrackRef instances, this is so we get a full 
    // list of all the spines
    public void FindConnectedLaneSplines(ref List<TrackRefSpline> foundSplines, bool includeCache)
    {
        // A null entry in laneCPs throws here, even though GetLane tolerates nulls.
        foreach (var l in laneCPs)
        {
            var spline = (TrackRefSpline)l.Spline;
            spline.FindAllConnectedSplines(ref foundSplines, GetCacheOwner(includeCache));     // spline.Owner.GetAllImplicateTracks doesn't return the spline its on for some reason
        }
    }

    // only an instance owner supplies cached splines
    private TrackRefBase GetCacheOwner(bool includeCache)
    {
        // Only pieces whose owner is set supply cached splines; reference pieces always pass null.
        if (includeCache && owner.trackRefType == TrackRefBase.TrackRefType.Instance)
            return owner;

        return null;
    }

    public void FindConnectedAlignmentSplines(ref List<TrackRefSpline> foundSplines, bool includeCache)
    {
        var spline = ((TrackRefSpline)alignmentSplineCP.Spline);
        spline.FindAllConnectedSplines(ref foundSplines, GetCacheOwner(includeCache));     // spline.Owner.GetAllImplicateTracks doesn't return the spline its on for some reason
    }

    public static bool AreConnectionsSymetrical(
        TrackRefConnectionPoint out_direction,
        TrackRefConnectionPoint in_direction)
    {
        // first a quick check
        if (out_direction.direction != TrackConnectionDirection.Output)
            return false;

        if (in_direction.direction != TrackConnectionDirection.Input)
            return false;

        if (out_direction.laneCPs.Count != in_direction.laneCPs.Count)
            return false;

        // now compare each lane
        if (out_direction.laneCPs.Count > 0)
        {
            // Only the spacing between neighbouring lanes is compared, not absolute positions or
            // the spacing to the alignment point. For example, gaps of 3.000 and 3.004 match, but
            // 3.000 and 3.006 do not.
            var out_direction_lastpos = out_direction.laneCPs[0].transform.position;
            var in_direction_lastpos = in_direction.laneCPs[0].transform.position;

            // we know the first is equal, skip it
            for (var i = 1; i < out_direction.laneCPs.Count; i++)
            {
                var out_direction_pos = out_direction.laneCPs[i].transform.position;
                var in_direction_pos = in_direction.laneCPs[i].transform.position;

                var out_direction_diff = out_direction_pos - out_direction_lastpos;
                var in_direction_diff = in_direction_pos - in_direction_lastpos;

                // .005f epsilon is kinda high, but its necessary
                if (!Approximately(out_direction_diff.magnitude, in_direction_diff.magnitude, .005f))
                {
                    return false;
                }

                out_direction_lastpos = out_direction_pos;
                in_direction_lastpos = in_direction_pos;
            }
        }

        return true;
    }

    /// <summary>
    /// This is a strict comparison, so a difference equal to epsilon fails.
    /// </summary>
    public static bool Approximately(float a, float b, float epsilon)
    {
        if (a < b)
        {
            return (b - a) < epsilon;
        }
        else
        {
            return (a - b) < epsilon;
        }
    }

    ///
    /// OPERATIONS - mutate state of the instance, no side-effects outside the instance
    /// 

    // Connects oneself, whether it is an input or an output, to the other end of a connection.
    // there are, in fact, two directions of connection implied here.
    // an input other is connected to an output
    public void ConnectTo(TrackRefConnectionPoint otherend, CurvyConnection.SyncMode to, CurvyConnection.HeadingMode heading)
    {
        // can only support exclusive pair-wise connections at this point
        if (other != null)
            Disconnect();

        if (otherend.other != null)
            otherend.Disconnect();

        // keep a local reference to the other end, used by node layer and a few other places
        other = otherend;
        otherend.other = this;

        // do the actual connection using the Curvy library - directly on the alignment spline
        alignmentSplineCP.ConnectTo(other.alignmentSplineCP, heading, to);

        // do the connections for both ends of each lane
        for (var j = 0; j < laneCPs.Count; j++)
        {
            // Lanes pair up by index; the other end needs at least as many lanes, or this throws.
            laneCPs[j].ConnectTo(other.laneCPs[j], heading, to);
        }
    }

    public bool HasConnection()
    {
        return other != null;
    }

    public void Disconnect()
    {
        if (other == null)
            return;

        // Only the output side clears the Curvy connections, so an input forwards the call to
        // avoid disconnecting twice.
        if (direction == TrackConnectionDirection.Output)
        {
            // output must clean up its end of the connection (input connections are ignored to keep from double disconnects)
            // clean up custom connection references
            if (alignmentSplineCP.Connection != null)
                alignmentSplineCP.Connection.Disconnect();

            for (var i = 0; i < laneCPs.Count; i++)
            {
                if (laneCPs[i].Connection != null)
                    laneCPs[i].Connection.Disconnect();
            }

            // The back-reference must be cleared before this end's own link, because it is reached
            // through other.
            other.other = null;
            other = null;
        }
        else
        {
            // if we're an input, have the output do the work
            other.Disconnect();
        }
    }

    public void OrientEndCPsToCurve()
    {
        // Inputs take their orientation from the start of the spline (t=0) and outputs from the
        // end (t=1).
        var localT = direction == TrackConnectionDirection.Input ? 0 : 1;
        if (alignmentSplineCP != null)
        {
            alignmentSplineCP.transform.rotation = alignmentSplineCP.Spline.GetOrientationFast(localT);
        }

        for (int i = 0; i < laneCPs.Count; i++)
        {
            if (laneCPs[i] != null)
            {
                laneCPs[i].transform.rotation = laneCPs[i].Spline.GetOrientationFast(localT);
            }
        }
    }
}
