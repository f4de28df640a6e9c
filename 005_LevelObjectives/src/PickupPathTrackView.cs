using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the row of pickups of a PickupPathData on its parent track: one pooled pickup every
/// spacing along the zone, each at the path's curve offsets. The whole row is taken from the pool
/// when the zone comes into range and returned when it leaves.
/// </summary>
[ExecuteInEditMode]
public class PickupPathTrackView : MonoBehaviour, ITrackObjectTrackView, ITrackView
{
    public PickupPathData data;

    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public GameObject _gameObject;

    protected TrackServiceProvider serviceProvider;
    protected ResourceMan.Context themeContext;
    protected ICurvyBaked spline;

    protected List<AssetToken> pickupTokens = new List<AssetToken>();
    // Set while the row is out, even if the pool gave fewer pickups than the row holds.
    protected bool pickupsTaken;

    public ITrackObjectData iData => data;
    public TrackBase parentTrack { get; protected set; }

    protected float trackLayerScale;

    /// <summary>
    /// Distance along the spline of the first pickup.
    /// </summary>
    public float trackSplineDist;

    public virtual bool hasPickups => pickupsTaken;

    protected virtual void Awake ()
    {
        _transform = transform;
        _gameObject = gameObject;
    }

    protected virtual void OnDrawGizmos ()
    {
        if (TrackSystemHelper.hideTrackGizmos) {
            return;
        }
        TrackObjectTrackView.DrawGizmoBase (false, this);
    }

    public virtual void OnAppliedToTrack (TrackBase track, TrackServiceProvider provider, TrackLayerCache layerCache, ResourceMan.Context context, ITrackObjectData objectData, float splineDist, float trackLength, float layerScale)
    {
        parentTrack = track;
        serviceProvider = provider;
        data = (PickupPathData)objectData;
        themeContext = context;
        spline = track.GetCachedSpline (data.splineName);
        if (spline == null) {
            Debug.LogError (name + " cant find spline '" + data.splineName + "' on track " + track.name, _gameObject);
            return;
        }
        trackLayerScale = layerScale;
        trackSplineDist = splineDist + (layerScale * data.layerSplineDist);

        // The view sits where the path starts on the spline.
        float startTf = spline.DistanceToTF (trackSplineDist);
        Quaternion rot = spline.GetOrientationFast (startTf);
        Vector3 offset;
        Quaternion rotation;
        data.GetTotalSplineOffset (out offset, out rotation);
        _transform.position = spline.InterpolateFast (startTf) + (rot * offset);
        _transform.rotation = rot * rotation;
    }

    public virtual void OnRemovalFromTrack ()
    {
        if (hasPickups) {
            ReturnPickups ();
        }
        data = null;
        themeContext = null;
        serviceProvider = null;
        parentTrack = null;
        spline = null;
    }

    public virtual void UpdateAssetsInRange (float rangeStart, float rangeEnd, float padding)
    {
        if (spline == null) {
            return;
        }
        bool inRange = TrackLayer.IsInRange (data, trackLayerScale, rangeStart, rangeEnd, padding, TrackLayer.RangeType.Partial);
        if (inRange != hasPickups) {
            if (inRange) {
                TakePickups ();
            } else {
                ReturnPickups ();
            }
        }
    }

    public bool HasAssetsInRange (float rangeStart, float rangeEnd, float padding, TrackLayer.RangeType rangeType) =>
        TrackLayer.IsInRange (data, trackLayerScale, rangeStart, rangeEnd, padding, rangeType);

    /// <summary>
    /// Pickups are spaced along the zone, stretched by the layer scale, and the zone stops at the
    /// spline's end. Offsets are read at each pickup's unscaled distance along the path, as the
    /// curves are keyed.
    /// </summary>
    protected virtual void TakePickups ()
    {
        pickupsTaken = true;
        if (string.IsNullOrEmpty (data.modelPrefabPath)) {
            return;
        }

        float scale = trackLayerScale > 0f ? trackLayerScale : 1f;
        float pathLength = Mathf.Min (data.zoneLength, (spline.Length - trackSplineDist) / scale);
        int count;
        if (pathLength < 0f) {
            count = 0;
        } else if (data.spacing < PickupPathData.MinSpacing) {
            // As in the layer preview, a spacing below the minimum gives a single pickup.
            count = 1;
        } else {
            count = data.GetPickupCount (pathLength);
        }

        for (int i = 0; i < count; i++) {
            float pathDist = i * data.spacing;
            float tf = spline.DistanceToTF (trackSplineDist + scale * pathDist);
            Quaternion splineRot = spline.GetOrientationFast (tf);

            Vector3 offsetPos;
            Quaternion offsetRot;
            data.GetPickupSplineOffset (pathDist, out offsetPos, out offsetRot);

            AssetToken token;
            serviceProvider.themedAssetProvider.TakeAsset (data.modelPrefabPath, themeContext, out token);
            if (token == null) {
                break;
            }
            token.assetTransform.parent = _transform;
            token.assetTransform.position = spline.InterpolateFast (tf) + (splineRot * offsetPos);
            token.assetTransform.rotation = splineRot * offsetRot;
            token.assetGameObject.SetActive (true);
            pickupTokens.Add (token);
        }
    }

    /// <summary>
    /// Collected pickups have hidden themselves; they go back to the pool all the same.
    /// </summary>
    protected virtual void ReturnPickups ()
    {
        for (int i = 0; i < pickupTokens.Count; i++) {
            pickupTokens[i].Return ();
        }
        pickupTokens.Clear ();
        pickupsTaken = false;
    }

    Transform ITrackView.transform => transform;
    GameObject ITrackView.gameObject => gameObject;
}
