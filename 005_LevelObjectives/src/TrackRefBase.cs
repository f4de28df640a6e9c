using System;
using UnityEngine;
using System.Collections.Generic;

/*
    References in TrackRefBase instances are represented by TrackRefSplines.  
    CurvySplines which are children of a TrackRef, are therefore considerd "owned" by the TrackRefBase, have no direct references 
    in code and are considdered "internal" because they should not be referenced by anything outside
    of the instance that created them.  
*/

[ExecuteInEditMode]
public class TrackRefBase : MonoBehaviour
{
    /// <summary>
    /// A piece counts as an Instance only while owner is set; FinaliseForInstance sets it last, so
    /// until then a placed copy still reports Reference.
    /// </summary>
    public enum TrackRefType
    {
        Reference,      // TrackRef created in editor
        Instance        // Track created at runtime.  references copied from a prefab, but "owned" by the instance.  Splines are cached copies 
                        // from the Reference.  TrackRefs are copied but the referenced splines are NOT copied to the instance, they refer back to the master SO 
                        // which is stored in the Reference.   
    }

    public enum SplineType
    {
        Alignment = 0,
        Lane,
    };

    /// <summary>
    /// Stays null on references; trackRefType and the cache lookups in the connection points rely
    /// on that.
    /// </summary>
    [HideInInspector]
    public TrackBase owner; // if this is an instance, points to the creator

    // Generated spline guides / representations
    // For altering the universal shape of the track
    public Transform splineGuideGroup
    {
        // Lazily finds or creates the child and caches it; the cached field is serialized, so
        // after the first access the child is reused rather than searched for again.
        get
        {
            if (_splineGuideGroup == null)
            {
                _splineGuideGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "spline_guides");
            }
            return _splineGuideGroup;
        }
    }

    /// <summary>
    /// Only reports whether the cached field is set; unlike the getter, it never creates the child.
    /// </summary>
    public bool hasSplineGuideGroup { get { return _splineGuideGroup != null; } }

    public Transform alignmentSplineGuideGroup
    {
        get
        {
            if (_alignmentSplineGuideGroup == null)
            {
                _alignmentSplineGuideGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(splineGuideGroup, "alignment");
            }
            return _alignmentSplineGuideGroup;
        }
    }

    public Transform laneSplineGuideGroup
    {
        get
        {
            if (_laneSplineGuideGroup == null)
            {
                _laneSplineGuideGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(splineGuideGroup, "lanes");
            }
            return _laneSplineGuideGroup;
        }
    }

    // Generated splines
    // For bending already-shaped track and attaching other track pieces
    public Transform splineGroup
    {
        get
        {
            if (_splineGroup == null)
            {
                _splineGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "splines");
            }
            return _splineGroup;
        }
    }

    public bool hasSplineGroup { get { return _splineGroup != null; } }

    /// <summary>
    /// Both alignment groups are named "alignment", but they live under different parents
    /// ("splines" and "spline_guides"), so the names do not clash.
    /// </summary>
    public Transform alignmentSplineGroup
    {
        get
        {
            if (_alignmentSplineGroup == null)
            {
                _alignmentSplineGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(splineGroup, "alignment");
            }
            return _alignmentSplineGroup;
        }
    }

    public Transform laneSplineGroup
    {
        get
        {
            if (_laneSplineGroup == null)
            {
                _laneSplineGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(splineGroup, "lanes");
            }
            return _laneSplineGroup;
        }
    }

    public List<TrackRefConnectionPoint> GetConnections(TrackConnectionDirection direction)
    {
        if (direction == TrackConnectionDirection.Input)
        {
            return inputs;
        }
        else
        {
            return outputs;
        }

    }

    public List<TrackRefConnectionPoint> inputs = new List<TrackRefConnectionPoint>();
    public List<TrackRefConnectionPoint> outputs = new List<TrackRefConnectionPoint>();

    ////////////////////////////////////////////////
    /// Connection Points
    public Transform refConnectionGroup
    {
        get
        {
            if (_refConnectionGroup == null)
            {
                _refConnectionGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "connections");
            }
            return _refConnectionGroup;
        }
    }

    /// <summary>
    /// This child of the root is also named "lanes", like the lane groups under "splines" and
    /// "spline_guides"; it is kept apart from them only by its parent.
    /// </summary>
    public Transform lanesGroup
    {
        get
        {
            if (_lanesGroup == null)
            {
                _lanesGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "lanes");
            }
            return _lanesGroup;
        }
    }

    // PRIVATE MEMBERS
    [SerializeField, HideInInspector]
    private Transform _splineGuideGroup;

    [SerializeField, HideInInspector]
    private Transform _alignmentSplineGuideGroup;

    [SerializeField, HideInInspector]
    private Transform _laneSplineGuideGroup;

    [SerializeField, HideInInspector]
    private Transform _splineGroup;

    [SerializeField, HideInInspector]
    private Transform _alignmentSplineGroup;

    [SerializeField, HideInInspector]
    private Transform _laneSplineGroup;

    [SerializeField, HideInInspector]
    private Transform _refConnectionGroup;

    [SerializeField, HideInInspector]
    private Transform _lanesGroup;

    public TrackRefType trackRefType
    {
        get
        {
            if (owner == null)
                return TrackRefType.Reference;
            else
                return TrackRefType.Instance;
        }
    }

    /// <summary>
    /// SetSplineVisibility treats 0 as hidden, 1 as selected-only and this value as always visible.
    /// </summary>
    public const int MaxSplineVisibility = 2;   // should be number of non-custom CurvySpline.GizmoVisibility entries in the editor

    /// <summary>
    /// Only a spline's first control point can match an input and only its last can match an
    /// output; any other point returns -1. The result is the index within that list, so an input
    /// and an output can share the same id.
    /// </summary>
    public int FindConnectionId(CurvySplineSegment cp)
    {
        var cps = cp.ControlPointIndex == 0 ? inputs : cp == cp.Spline.GetLastControlPoint() ? outputs : null;

        if (cps == null)
            return -1;

        for (var i = 0; i < cps.Count; i++)
        {
            if (cps[i].alignmentSplineCP == cp) return i;

            foreach (var l in cps[i].laneCPs)
            {
                if (l == cp) return i;
            }
        }

        return -1;
    }


    public static T Create<T>(string name) where T : TrackRefBase
    {
        // The suffix counts existing components of T, so deleting pieces can lead to repeated
        // names. For example, with two present, the new piece becomes name_3.
        string childName = name + "_" + (UnityEngine.Object.FindObjectsOfType<T>().Length + 1);       // needs the +1 because we're searching before it is added to the scene
        GameObject g = new GameObject(childName);
        T trackRef = g.AddComponent<T>();

        // These reads are kept only to force the guide groups to be created; the values are thrown
        // away.
        var a = trackRef.splineGuideGroup;
        a = trackRef.laneSplineGuideGroup;
        a = trackRef.alignmentSplineGuideGroup;
        if (a == null) a = null;

        // note:  connection points are NOT copied for instances.  The controlPoints act as connection points.

        // Create default connection points to start
        trackRef.AddConnectionPoint(TrackConnectionDirection.Input);
        trackRef.AddConnectionPoint(TrackConnectionDirection.Output);

        // Read only to create the "splines" group after the connection points exist.
        var a2 = trackRef.splineGroup;

        return trackRef;
    }

    public void OrientSplineCPsToCurve()
    {
        // The Input and Output values are listed explicitly, so that any other direction value is
        // never visited.
        foreach (TrackConnectionDirection direction in new TrackConnectionDirection[] { TrackConnectionDirection.Input, TrackConnectionDirection.Output })
        {
            foreach (TrackRefConnectionPoint c in GetConnections(direction))
            {
                c.OrientEndCPsToCurve();
            }
        }
    }

    // If includeCache is true, all splines which are connected to, or were created 
    // by any connected TrackRefBase INSTANCES will be included.  
    // This is so that changes to a reference connected to a previously placed track instance will affect the other instance.
    public void FindConnectedLaneSplines(ref List<TrackRefSpline> connections, bool includeCache)
    {
        // Appends to the caller's list without clearing it or removing duplicates, so a spline
        // reached from several ports can appear more than once.
        foreach (var i in inputs)
        {
            i.FindConnectedLaneSplines(ref connections, includeCache);
        }

        foreach (var o in outputs)
        {
            o.FindConnectedLaneSplines(ref connections, includeCache);
        }
    }

    // If includeCache is true, all splines which are connected to, or were created 
    // by any connected TrackRefBase INSTANCES will be included.  
    // This is so that changes to a reference connected to a previously placed track instance will affect the other instance.
    public List<TrackRefSpline> FindConnectedAlignmentSplines(ref List<TrackRefSpline> connections, bool includeCache)
    {
        foreach (var portList in new List<TrackRefConnectionPoint>[] { inputs, outputs })
        {
            foreach (var portAlignment in portList)
            {
                portAlignment.FindConnectedAlignmentSplines(ref connections, includeCache);
            }
        }
        return connections;
    }


    public void FindAllConnectedSplines(ref List<TrackRefSpline> connections, bool includeCache)
    {
        FindConnectedAlignmentSplines(ref connections, includeCache);
        FindConnectedLaneSplines(ref connections, includeCache);
    }


    /// <summary>
    /// Returns the first match in search order; if names are not unique, later splines with the
    /// same name are never returned.
    /// </summary>
    public TrackRefSpline FindSpline(string name)
    {
        List<TrackRefSpline> foundSplines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref foundSplines, true);
        for (var j = 0; j < foundSplines.Count; j++)
        {
            if (foundSplines[j].name == name)
                return foundSplines[j];
        }

        return null;
    }

    public void RefreshAllMySplines()
    {
        List<TrackRefSpline> foundSplines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref foundSplines, true);
        foreach (var fs in foundSplines)
        {
            fs.RefreshImmediately();
        }
    }



    // Override this for different kinds of pieces with different behaviors
    public virtual bool CanConnectOutputTo(int output_out, TrackRefBase other, int input_out)
    {
        // Both sides must accept each other's type. The indices are used directly and are not
        // range-checked.
        if (!CanConnectToType(other) || !other.CanConnectToType(this))
            return false;

        // if the connections are "the same", AKA could be plugged in to eachother - without being further decorated and changed,
        // then we can connect, otherwise no
        return TrackRefConnectionPoint.AreConnectionsSymetrical(outputs[output_out], other.inputs[input_out]);
    }

    // Should be implemented by TrackRefs who know how to decorate an already-connected piece and convert it into their own track    
    public virtual bool CanConnectTo(TrackRefBase trackRef)
    {
        return CanConnectToType(trackRef);
    }

    // Should be implemented by TrackRefs which know how to connect to other kinds of trackRefs and know how to 
    // decorate already-connected TrackRefs and convert them to their own type.
    public virtual bool CanConnectToType(TrackRefBase trackRef)
    {
        // The base class throws, so every concrete piece type has to override this.
        throw new NotImplementedException();
    }

    // Should be implemented by derived classes to return their concrete associated type
    public virtual TrackBase CreateTrackPiece()
    {
        throw new NotImplementedException();
    }

    // Retrieves all connectionpoints - input and output, in one list
    public List<TrackRefConnectionPoint> GetAllConnectionPointRefs()
    {
        List<TrackRefConnectionPoint> points = new List<TrackRefConnectionPoint>(inputs.Count + outputs.Count);
        points.AddRange(inputs);
        points.AddRange(outputs);

        return points;
    }

    // disconnect all connections
    public void DisconnectAll()
    {
        foreach (var input in inputs)
            input.Disconnect();

        foreach (var output in outputs)
            output.Disconnect();
    }

    // would and should only get called ONCE per output when user indicates via 
    // ui action to connect from an output to another pieces input.
    public void ConnectOutputTo(
        int output,
        TrackRefBase other, int input,
        CurvyConnection.SyncMode sync,
        CurvyConnection.HeadingMode heading)
    {
        // Any existing connection on either end is first dropped by ConnectTo, which keeps the
        // pairing exclusive.
        outputs[output].ConnectTo(other.inputs[input], sync, heading);
    }

    // disconnect the given output
    public void DisconnectOutput(int output)
    {
        outputs[output].Disconnect();
    }


    // Creation ==========================================
    public void AddConnectionPoint(TrackConnectionDirection theDirection, int atIndex = -1)
    {
        var g = new GameObject();
        var cp = g.AddComponent<TrackRefConnectionPoint>();
        // The new point is parented before Setup and insertion, so it always ends up under
        // "connections".
        cp.transform.parent = refConnectionGroup.transform;

        var specificConnectionPoints = GetConnections(theDirection);

        // default is "add at end"
        if (atIndex == -1)
            atIndex = specificConnectionPoints.Count;

        // The id is assigned here and then reassigned by _RecalculateIds for the inserted point
        // and every point after it.
        cp.Setup(this, theDirection, atIndex);
        specificConnectionPoints.Insert(atIndex, cp);

        // Renumbers from atIndex onward so that ids match list positions again, for example in_0,
        // in_1, in_2.
        _RecalculateIds(theDirection, atIndex);
    }

    // Deletion ==========================================
    // Can only delete at end or beginning
    public void RemoveConnectionPoint(TrackConnectionDirection theDirection, int atIndex = -1)
    {
        var specificConnections = GetConnections(theDirection);

        // The -1 default means the last entry; on an empty list it stays -1 and the next check
        // returns.
        if (atIndex == -1)      // if not specified we assume at the end of the list
            atIndex = specificConnections.Count - 1;

        if (atIndex == -1)      // if there literally are none to remove, we're done
            return;

        // we delete the whole gameobject, kinda makes more sense since the component needs one object to attach to
        DestroyImmediate(specificConnections[atIndex].gameObject);

        // The entry is removed after the object is destroyed; the two steps must stay together, or
        // the list keeps a destroyed reference.
        specificConnections.RemoveAt(atIndex);

        // reorder everything after the one we deleted if the thing we deleted was in the middle, if we deleted
        // from the end, nothing else needs to be done to ordering.
        _RecalculateIds(theDirection, atIndex);
    }

    private void _RecalculateIds(TrackConnectionDirection theDirection, int startAt)
    {
        // reorder everything after the given index
        var lst = GetConnections(theDirection);
        for (var i = startAt; i < lst.Count; i++)
        {
            lst[i].connectionId = i;
            lst[i].UpdateName();
        }
    }

    public void FinaliseForReference()
    {
        List<TrackRefSpline> splines = new List<TrackRefSpline>();

        FindAllConnectedSplines(ref splines, true);

        foreach (var spline in splines)
        {
            spline.ShowGizmos = CurvySpline.GizmoVisibility.OnlySelected;
            spline.ShowControlPoints = false;
            spline.ShowOrientation = false;
        }
    }

    /// <summary>
    /// The order of steps matters here: splines are gathered and flagged while still owned by a
    /// reference, then the guides are destroyed, and owner is set last, which turns this piece into
    /// an Instance.
    /// </summary>
    public virtual void FinaliseForInstance(TrackBase instance)
    {
        // not connected to anything - no lanes aside from what the player has connected is considered part of the connection

        List<TrackRefSpline> splines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref splines, true);

        foreach (var spline in splines)
        {
            // Spline ownership is given to this TrackRefBase, not to the instance TrackBase.
            spline.owner = this;
            spline.ShowConnections = false;  // dont want any lines to other objects
            spline.ShowControlPoints = false;               // hide control points
            spline.ShowOrientation = false;
            spline.ShowGizmos = CurvySpline.GizmoVisibility.OnlySelected;
        }

        // alignment is allowed
        {
            List<TrackRefSpline> alignmentSplines = new List<TrackRefSpline>();
            FindConnectedAlignmentSplines(ref alignmentSplines, true);

            foreach (var aSpline in alignmentSplines)
            {
                aSpline.ShowControlPoints = false;
                // This overrides the OnlySelected value set in the loop above, but only for
                // alignment splines.
                aSpline.ShowGizmos = CurvySpline.GizmoVisibility.Always;

                // Must be true because connection lines are the only way for the INSTANCE user
                // to easily see where the track instance can be connected to other tracks
                aSpline.ShowConnections = true;
            }
        }

        // delete editor only objects - can't do this for references
        {
            List<TrackRefSpline> laneSplines = new List<TrackRefSpline>();
            FindConnectedLaneSplines(ref laneSplines, true);

            // Destroyed unconditionally; calling this a second time recreates an empty guide group
            // through the getter and then destroys that.
            DestroyImmediate(splineGuideGroup.gameObject);

            var tcis = base.gameObject.GetComponentsInChildren<TrackChildInfo>();
            for (int i = 0; i < tcis.Length; i++)
            {
                // remove control points, but only if they are supposed to be ignored
                if (tcis[i] != null && tcis[i].ignore == true)
                {
                    DestroyImmediate(tcis[i].gameObject);
                }
            }
            this.owner = instance;
        }
    }


    public void UpdateConnectionPointPositions()
    {
        var allCPs = GetAllConnectionPointRefs();
        for (var i = 0; i < allCPs.Count; i++)
        {
            // Throws if any connection point has no alignment control point;
            // AreAllConnectionsSetup reports that case.
            allCPs[i].transform.position = allCPs[i].alignmentSplineCP.Position;
        }
    }

    public void SetSplineVisibility(int visibilityType)
    {
        List<TrackRefSpline> splines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref splines, true);

        for (var i = 0; i < splines.Count; i++)
        {
            // *NOTE* messy, depends on ShowGizmos enum being (None, OnlySelected, Always)
            var hide = false;
            // Values of 0 or below set hide to true, which then switches the helper flags on; 1
            // and MaxSplineVisibility turn them off.
            if (visibilityType < 1)
            {
                hide = true;
            }

            splines[i].ShowConnections = splines[i].ShowControlPoints = splines[i].ShowOrientation = hide;
            splines[i].ShowGizmos = visibilityType == MaxSplineVisibility ? CurvySpline.GizmoVisibility.Always : CurvySpline.GizmoVisibility.OnlySelected;
        }
    }

    public virtual bool ValidateSetupForReference(bool logErrors = true)
    {
        bool passes = true;
        // Both checks always run (&= does not short-circuit), so errors from both are logged.
        passes &= AreAllConnectionsSetup(logErrors);
        passes &= AreSplineNamesUnique(logErrors);
        return passes;

    }

    // should be unique within the scene hierarchy but not necessarily within the track
    public bool AreSplineNamesUnique(bool logErrors = true)
    {
        var allSplines = new List<TrackRefSpline>();
        FindAllConnectedSplines(ref allSplines, true);

        // check all names unique
        for (int i = 0; i < allSplines.Count; i++)
        {
            // A single bad prefix or a single duplicate stops the check at the first error found.
            if (!allSplines[i].name.StartsWith("alignment_") && !allSplines[i].name.StartsWith("lane_"))
            {
                if (logErrors)
                {
                    Debug.LogError(this.name + "]Please name all splines starting with alignment_ or lane_.  Try the 'Name Splines' action from the node context menu.", this.gameObject);
                }
                return false;
            }

            for (int j = 0; j < allSplines.Count; j++)
            {
                if (j != i && allSplines[j].name == allSplines[i].name)
                {
                    if (logErrors)
                    {
                        Debug.LogError(this.name + "]Every alignment and lane spline should have a unique name, and names may not contain spaces.  Try the 'Name Splines' action from the node context menu.", this.gameObject);
                    }
                    return false;
                }
            }
        }
        return true;
    }

    public bool AreAllConnectionsSetup(bool logErrors = true)
    {
        if (this.inputs.Count == 0)
        {
            if (logErrors)
                Debug.LogError(this.name + "]You do not appear to have setup any connections.", this.gameObject);
            return false;
        }

        if (this.outputs.Count == 0)
        {
            if (logErrors)
                Debug.LogError(this.name + "]You do not appear to have any outputs setup.", this.gameObject);
            return false;
        }

        // need to check left to right in increasing order, there should be an alignmentSpline in every connection
        foreach (var ioPorts in new List<TrackRefConnectionPoint>[] { inputs, outputs })
        {
            // Resets for each list, so inputs and outputs are ordered separately.
            float lastCenterX = Single.NegativeInfinity;
            foreach (var p in ioPorts)
            {
                if (p.alignmentSplineCP == null)
                {
                    if (logErrors)
                        Debug.LogError(this.name + "]Connection has no end specified for the point where the track will be split..", p.gameObject);
                    return false;
                }

                // check its left to right order
                var localPos = p.transform.InverseTransformPoint(p.alignmentSplineCP.Position);

                if (localPos.x < lastCenterX)
                {
                    if (logErrors)
                        Debug.LogError(this.name + "]Connections must be setup from left to right (decreasing x direction).  Connect to the point adjacent to the track being split where its lanes should be located to the left of the split.", p.gameObject);
                    return false;
                }

                lastCenterX = localPos.x;

                // check all lanes are NOT SAME as altenative spline, and are all DIFFERENT from each other
                for (int i = 0; i < p.laneCPs.Count; i++)
                {
                    var lane = p.laneCPs[i];

                    if (lane == null)
                    {
                        if (logErrors)
                            Debug.LogError(this.name + "]Control point of connection is empty, please select a lane point on the track for this connection.", p.gameObject);
                        return false;
                    }


                    if (lane.Spline == p.alignmentSplineCP.Spline)
                    {
                        if (logErrors)
                            Debug.LogError(this.name + "]Control point of connection is on the same spline as the alignment point, please select a lane point to the left or right of the alignment point, or remove it.", p.gameObject);
                        return false;
                    }

                    for (int j = 0; j < p.laneCPs.Count; j++)
                    {
                        if (j == i)
                            continue;

                        if (lane.Spline == p.laneCPs[j].Spline)
                        {
                            if (logErrors)
                                Debug.LogError(this.name + "]Two control points of connection are on the same spline.  Please select a unique lanes for a given input or output connection.", p.gameObject);
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Ordering matters: names are reset first, then suffixes are appended per port. A spline that
    /// belongs to several ports gets several suffixes, for example alignment__in_A_out_A.
    /// </summary>
    public void NameSplines()
    {
        // Set all to generic
        List<TrackRefSpline> allSplines = new List<TrackRefSpline>();
        FindConnectedLaneSplines(ref allSplines, true);

        for (int i = 0; i < allSplines.Count; i++)
        {
            allSplines[i].name = "lane_";
        }

        allSplines.Clear();
        FindConnectedAlignmentSplines(ref allSplines, true);

        for (int i = 0; i < allSplines.Count; i++)
        {
            allSplines[i].name = "alignment_";
        }

        allSplines.Clear();
        // Name all splines based on the connection ordering
        FindAllConnectedSplines(ref allSplines, true);

        bool[] foundSpline = new bool[allSplines.Count];

        // connection, spline
        // decreasing left to right x
        foreach (var direction in new TrackConnectionDirection[] { TrackConnectionDirection.Input, TrackConnectionDirection.Output })
        {
            string dirStringStart = direction == TrackConnectionDirection.Input ? "in_" : "out_";

            var ports = GetConnections(direction);

            for (var i = 0; i < ports.Count; i++)
            {
                var p = ports[i];

                // Port 0 maps to 'A', 1 to 'B' and so on; indices past 25 move outside the
                // letters.
                string d = ((char)(65 + i)).ToString(); //numbers to alphabet index

                int j, k;
                for (j = 0; j < allSplines.Count; j++)
                {
                    var spine = allSplines[j];
                    if (p.GetAlignment() == spine)
                    {
                        spine.name += "_" + dirStringStart + d;
                        foundSpline[j] = true;
                    }

                    for (k = 0; k < p.laneCount; k++)
                    {
                        if (p.GetLane(k) == spine)
                        {

                            // The lane index follows the letter directly, for example lane__in_B1
                            // for lane 1 of the second input.
                            spine.name += "_" + dirStringStart + d + k;
                            foundSpline[j] = true;
                        }
                    }
                }
            }
        }

        // any leftovers (that are not an extension of either of the above categories) will have a number appended to distinguish them
        int index = 0;
        // Splines not reached from any port get a running number, for example alignment__0.
        for (int i = 0; i < allSplines.Count; i++)
        {
            if (foundSpline[i] == false)
            {
                allSplines[i].name += "_" + index;
                index++;
            }
        }
    }
}
