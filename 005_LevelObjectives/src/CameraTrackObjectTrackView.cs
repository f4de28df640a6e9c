using UnityEngine;

/// <summary>
/// Places a fixed camera on its layer spline and lists it with CameraTrackObjectMgr while it is
/// on the track.
/// </summary>
[ExecuteInEditMode]
public class CameraTrackObjectTrackView : MonoBehaviour, ITrackObjectTrackView, ITrackView
{
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public GameObject _gameObject;

    public CameraTrackObjectData Data
    {
        get { return (CameraTrackObjectData)iData; }
    }

    public ITrackObjectData iData { get; protected set; }
    public TrackBase parentTrack { get; protected set; }

    protected float trackSplineTf;
    protected float trackLayerScale;

    protected virtual void Awake()
    {
        // Cached in Awake, which under ExecuteInEditMode also runs in the editor. OnAppliedToTrack
        // positions through _transform, so Awake must have run first.
        _transform = transform;
        _gameObject = gameObject;
    }

    public virtual void OnAppliedToTrack(TrackBase track, TrackServiceProvider provider, TrackLayerCache layerCache, ResourceMan.Context context, ITrackObjectData objectData, float splineDist, float trackLength, float layerScale)
    {
        parentTrack = track;
        iData = objectData;
        trackLayerScale = layerScale;

        ICurvyBaked spline = track.GetCachedSpline(iData.splineName);
        // The layer's own spline distance is scaled and then added to the placement distance. For
        // example, splineDist 100, layerScale 2 and layerSplineDist 5 give distance 110.
        trackSplineTf = spline.DistanceToTF(splineDist + layerScale * iData.layerSplineDist);

        Vector3 offset;
        Quaternion rotation;
        Data.GetTotalSplineOffset(out offset, out rotation);
        Quaternion splineRot = spline.GetOrientationFast(trackSplineTf);
        // The data's offset is in the spline's local frame, so it is rotated by the spline
        // orientation before being added to the point.
        _transform.position = spline.InterpolateFast(trackSplineTf) + splineRot * offset;
        _transform.rotation = splineRot * rotation;

        // Paired with DeregisterCamera in OnRemovalFromTrack. A view applied twice without removal
        // registers twice.
        SingletonMonoBehaviour<CameraTrackObjectMgr>.Instance.RegisterCamera(this);
    }

    public void OnRemovalFromTrack()
    {
        SingletonMonoBehaviour<CameraTrackObjectMgr>.Instance.DeregisterCamera(this);

        // After removal iData is null, and HasAssetsInRange then passes null to
        // TrackLayer.IsInRange.
        iData = null;
        parentTrack = null;
        trackLayerScale = 0f;
        trackSplineTf = 0f;
    }

    public void UpdateAssetsInRange(float rangeStart, float rangeEnd, float padding)
    {
        // A camera has no assets; it is placed once.
    }

    public bool HasAssetsInRange(float rangeStart, float rangeEnd, float padding, TrackLayer.RangeType rangeType)
    {
        return TrackLayer.IsInRange(iData, trackLayerScale, rangeStart, rangeEnd, padding, rangeType);
    }

    Transform ITrackView.transform { get { return transform; } }
    GameObject ITrackView.gameObject { get { return gameObject; } }
}
