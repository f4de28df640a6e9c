using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class DynamicTrack : TrackBase
{
    public Vector3 outputConnectionOffset;
    // the dynamic spline that this track uses. created from the scratch or imported from a reference
    [HideInInspector]
    public DynamicTrackSpline dynamicPath;
    // turned on in code and overwritten when another dyntrack on that line updates so need
    // to stop this getting serialised
    [NonSerialized]
    public bool alwaysShowMaxWidthSplines;
    /// <summary>
    /// This is the full track width in world units. The edge gizmos sit at plus and minus half of
    /// it, 18, from the path.
    /// </summary>
    public const float maxTrackWidth = 36;

    public static DynamicTrack Create()
    {
        var go = new GameObject("DynamicTrack");
        var track = go.AddComponent<DynamicTrack>();
        track.Initialize();

        return track;
    }

    // quick way to get reference since we know that this will be a dynamic instance
    public DynamicTrackRef dynReference
    {
        get { return (DynamicTrackRef)reference; }
    }
    public DynamicTrackRef dynInstance
    {
        get { return (DynamicTrackRef)instance; }
    }
		
    protected override void Start()
    {
        base.Start();

    }

    /// <summary>
    /// creates a dynamic spline object with the correct control points. assumes that the last control point
    /// of the spline is the connecting point for the next object on the line
    /// </summary>
    public override void Initialize()
    {
        // The spline is parented with zero local offset and rotation, so its control points move
        // with this track.
        dynamicPath = DynamicTrackSpline.CreateDefault();
        dynamicPath.transform.parent = this.transform;
        dynamicPath.owner = this;
        dynamicPath.transform.localPosition = Vector3.zero;
        dynamicPath.transform.localRotation = Quaternion.identity;
        // One input and one output connection are created. GetNextTrack and GetPrevTrack read only
        // index 0.
        AddConnectionPoint(TrackConnectionDirection.Input, -1);
        AddConnectionPoint(TrackConnectionDirection.Output, -1);
        base.Initialize();
    }

    public override void CaptureSplineLocalCache()
    {
        base.CaptureSplineLocalCache();
        CurvySplineLocalCache splineCache = new CurvySplineLocalCache();
        splineCache.Capture(dynamicPath);

        // The spline must stay initialised while disabled so that the captured cache stays usable.
        dynamicPath.skipDeinitialiseOnDisable = true;
        splineLocalCache.Add(dynamicPath, splineCache);
    }

    public override void SetSplineAutoRefresh(bool value)
    {
        base.SetSplineAutoRefresh(value);
        dynamicPath.AutoRefresh = value;
    }

    public override void SetReference(TrackRefBase value)
    {
        base.SetReference(value);
    }

    /// <summary>
    /// finds a spline based on its name
    /// </summary>
    /// <returns>The track spline.</returns>
    /// <param name="name">Name.</param>
    public override CurvySpline FindSpline(string name)
    {
        // The dynamic path's own name is checked before the base track's splines.
        if (name == dynamicPath.name)
        {
            return dynamicPath;
        }

        return base.FindSpline(name);
    }

    public TrackBase GetNextTrack()
    {
        if(outputConnections[0].HasConnection())
            return outputConnections[0].other.parentTrack;
        return null;
    }

    public TrackBase GetPrevTrack()
    {
        if (inputConnections[0].HasConnection())
            return inputConnections[0].other.parentTrack;
        return null;
    }

    /// <summary>
    /// disconnects from the track pointed at by the first output connection
    /// </summary>
    public void DisconnectOutput()
    {
        DisconnectOutput(0);
    }

    /// <summary>
    /// disconnects from the track connected to the first input connection
    /// </summary>
    public void DisconnectInput()
    {
        DisconnectInput(0);
    }

    /// <summary>
    /// disconnect from one of this tracks outputs
    /// </summary>
    /// <param name="connectionIndex"></param>
    public override void DisconnectOutput(int connectionIndex)
    {
        base.DisconnectOutput(connectionIndex);
    }

    /// <summary>
    /// connects the output of this track to the input of another
    /// </summary>
    /// <param name="index"></param>
    /// <param name="other"></param>
    /// <param name="otherConnectionIndex"></param>
    public override void ConnectOutput(int index, TrackBase other, int otherConnectionIndex)
    {
        base.ConnectOutput(index, other, otherConnectionIndex);
    }

    /// <summary>
    /// destroys a track instance created for a pass
    /// </summary>
    public override void DestroyInstance()
    {
        base.DestroyInstance();
    }

    /// <summary>
    /// returns the positon and rotation of one of the connection control points of this track
    /// </summary>
    /// <param name="direction"></param>
    /// <param name="index"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    public override void GetConnectionPosRot(TrackConnectionDirection direction, int index, out Vector3 position, out Quaternion rotation)
    {
        Transform cpTransform;

        if (direction == TrackConnectionDirection.Input)
        {
            cpTransform = dynamicPath.GetFirstControlPoint ().transform;
            position = cpTransform.position;
            rotation = cpTransform.rotation;
        }
        else
        {
            cpTransform = dynamicPath.GetLastControlPoint ().transform;
            // Only the output point is shifted, by outputConnectionOffset in the last control
            // point's local frame.
            position = cpTransform.position + cpTransform.rotation * outputConnectionOffset;
            rotation = cpTransform.rotation;
        }
    }

    /// <summary>
    /// runs at playmode to deform a reference track to the spline of a path
    /// this is completely non reversible as it just creates a copy of the reference and deforms the copy
    /// </summary>
    protected override TrackRefBase BuildPassInstance()
    {
        // The spline is refreshed so that Interpolate and the bake below read valid data.
        if(!dynamicPath.IsInitialized)
            dynamicPath.RefreshImmediately();

        var behaviourInstance = (DynamicTrackRef)GameObject.Instantiate(dynReference);
        behaviourInstance.transform.parent = this.transform;
        behaviourInstance.transform.position = dynamicPath.Interpolate(0);
        behaviourInstance.name = reference.name;
      
        // find all spline components on the passed in instance. at this level shouldnt be need to delete components
        // that might not be got with the below search (like particle systems)
        var splines = new List<TrackRefSpline>();
        behaviourInstance.FindConnectedAlignmentSplines(ref splines, true);
        behaviourInstance.FindConnectedLaneSplines(ref splines, true);

        // the base position of the spline instance.
        // trying to leave the instance close to the position of this track object in the scaene
        var transform = this.transform;
        // Each spline's offset is measured from the input alignment point, in this track's local
        // space. That offset becomes the sideways and vertical shift applied along the path.
        Vector3 scaleBase = transform.InverseTransformPoint(behaviourInstance.GetConnections(TrackConnectionDirection.Input)[0].alignmentSplineCP.Position);

        // this wouldnt normally be better than the copmiled values but avoids issues with invisible missing
        // track if there is a difference
        var bake = CurvyBakedFactory.Create(dynamicPath, -1);
        foreach (var spline in splines)
        {
            // need to refresh so that cp positions are applied. is this because should already be applied?
            spline.RefreshImmediately();

            Vector3 cpDistance = transform.InverseTransformPoint(spline[0].Position) - scaleBase;
            DeformToSpline.DeformSplineEqualPoints(bake, spline, new Vector2(cpDistance.x, cpDistance.y));
            // Matching granularity keeps the deformed spline's sampling in step with the path it
            // follows.
            spline.Granularity = bake.Granularity;
            spline.RefreshImmediately();
        }

        // connection points of the behaviour spline must be changed from the alignment spline to other spline
        // also must follow the last points on the path set to work correctly
        var connectionPoint = behaviourInstance.outputs[0];
        // After deforming, the output connections are moved to the last control point of each
        // deformed spline, so the next track attaches at the bent end.
        behaviourInstance.outputs[0].alignmentSplineCP = behaviourInstance.outputs[0].alignmentSplineCP.Spline.GetLastControlPoint(); 
        for (int i = 0; i < connectionPoint.laneCount; i ++)
        {
            connectionPoint.laneCPs[i] = connectionPoint.laneCPs[i].Spline.GetLastControlPoint();
        }

        return behaviourInstance;
    }

    protected override void SetInstance(TrackRefBase value)
    {
        // The path's own gizmos are hidden while an instance exists, so they don't overlap the
        // deformed copy.
        dynamicPath.ShowConnections = dynamicPath.ShowOrientation = dynamicPath.ShowControlPoints = value == null;

        if (value != null)
        {

            var splines = new List<TrackRefSpline>();
            value.FindConnectedAlignmentSplines(ref splines, true);
            foreach (var spline in splines)
            {
                spline.ShowGizmos = CurvySpline.GizmoVisibility.OnlySelected;
            }
        }

        base.SetInstance(value);
    }

    /// <summary>
    /// draws the gizmos of the splines of this object
    /// </summary>
    /// <param name="isDuplicate"></param>
    protected override void DrawGizmos(bool isDuplicate)
    {
        if(dynamicPath.IsInitialized)
        {
            base.DrawGizmos(isDuplicate);

            if(isDuplicate || alwaysShowMaxWidthSplines)
            {
                // this has to be a new bake becasue the dynamicPath object positions are only set on initialisation
                var dynamicPathBake = CurvyBakedFactory.Create(dynamicPath, Application.isPlaying ? -1 : -1);
                // A positive x offset of 18 forms one edge and -18 forms the other, drawn along
                // the whole path from 0 to 1.
                var leftEdge = DeformToSpline.DeformSplineToSpline(dynamicPathBake, 100, dynamicPathBake.Granularity, new Vector2(maxTrackWidth / 2, 0), 0.0f, 1.0f);
                leftEdge.ShowControlPoints = leftEdge.ShowApproximation = leftEdge.ShowOrientation = leftEdge.ShowTangents = false;
                leftEdge.DrawGizmos(isDuplicate, Color.green, -1);
                var rightEdge = DeformToSpline.DeformSplineToSpline(dynamicPathBake, 100, dynamicPathBake.Granularity, new Vector2(-maxTrackWidth / 2, 0), 0.0f, 1.0f);
                rightEdge.ShowControlPoints = rightEdge.ShowApproximation = rightEdge.ShowOrientation = rightEdge.ShowTangents = false;
                rightEdge.DrawGizmos(isDuplicate, Color.green, -1);
            }
        }
    }

}
