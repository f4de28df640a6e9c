/*
 * Positions a track object on a layer spline and deactivates it on an invincible hit. Awake caches
 * the transform and GameObject, and the positioning and hit code uses those caches, so Awake has
 * to run before they do. OnAppliedToTrack stores the track, data, services and layer cache, turns
 * the object's layer distance into a spline TF and places the transform there. OnRemovalFromTrack
 * clears that state again. Range queries pass the stored data and layer scale to
 * TrackLayer.IsInRange.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StartObjectTrackView : MonoBehaviour, ITrackObjectTrackView, IInvincibleHitReceiver, ITrackView
{
  [HideInInspector]
  public Transform _transform;
  [HideInInspector]
  public GameObject _gameObject;

  public StartObjectData Data
  {
    // Casts the stored data. It is null once OnRemovalFromTrack has run.
    get { return (StartObjectData)iData; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private ITrackObjectData __iData;

  public ITrackObjectData iData
  {
    get { return this.__iData; }
    protected set { this.__iData = value; }
  }

  protected float trackSplineTf;
  protected float trackLayerScale;

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private TrackServiceProvider __trackServiceProvider;

  public TrackServiceProvider trackServiceProvider
  {
    get { return this.__trackServiceProvider; }
    private set { this.__trackServiceProvider = value; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private TrackLayerCache __layerCache;

  public TrackLayerCache layerCache
  {
    get { return this.__layerCache; }
    private set { this.__layerCache = value; }
  }

  [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
  private TrackBase __parentTrack;

  public TrackBase parentTrack
  {
    get { return this.__parentTrack; }
    protected set { this.__parentTrack = value; }
  }

  protected virtual void Awake()
  {
    _transform = transform;
    _gameObject = gameObject;
  }

  public virtual void OnAppliedToTrack(TrackBase parentTrack, TrackServiceProvider trackServiceProvider,
    TrackLayerCache layerCache, ResourceMan.Context rContxt, ITrackObjectData iData, float trackTf,
    float layerTf, float layerScale)
  {
    this.parentTrack = parentTrack;
    this.iData = iData;
    this.trackServiceProvider = trackServiceProvider;
    this.layerCache = layerCache;

    trackLayerScale = layerScale;

    ICurvyBaked spline = parentTrack.GetCachedSpline(this.iData.splineName);
    // trackTf is treated as a distance here, offset by the object's layer distance scaled by
    // layerScale; e.g. trackTf 100, layerScale 2 and layerSplineDist 5 give 110, which
    // DistanceToTF turns into a TF.
    float tfDist = trackTf + layerScale * this.iData.layerSplineDist;
    trackSplineTf = spline.DistanceToTF(tfDist);
    AdjustPosRotToLayerSpline(spline, trackSplineTf);
  }

  private void AdjustPosRotToLayerSpline(ICurvyBaked spline, float trackSplineTf)
  {
    Vector3 posOffset;
    Quaternion rotOffset;
    Data.GetTotalSplineOffset(out posOffset, out rotOffset);
    Quaternion rotLocalToWorld = spline.GetOrientationFast(trackSplineTf);

    // The data's position offset is rotated by the spline orientation, so it is measured in the
    // spline's local frame before being added to the spline point.
    _transform.position = spline.InterpolateFast(trackSplineTf) + rotLocalToWorld * posOffset;
    // The orientation is applied first, so rotOffset is relative to the spline direction.
    _transform.rotation = rotLocalToWorld * rotOffset;
  }

  public void OnRemovalFromTrack()
  {
    // Resets everything OnAppliedToTrack set, so the view can be applied again to another track.
    iData = null;
    parentTrack = null;
    trackServiceProvider = null;
    trackLayerScale = 0.0f;
    trackSplineTf = 0.0f;
    layerCache = null;
  }

  public virtual void OnInvincibleHit()
  {
    // Only deactivates the GameObject; the track data and spline position stay as they are.
    _gameObject.SetActive(false);
  }

  public void UpdateAssetsInRange(float playerTfsBack, float playerTf, float bufferRange)
  {
    // Nothing to do here - we just turn off/on once
  }

  public bool HasAssetsInRange(float playerTfsBack, float playerTf, float bufferRange, TrackLayer.RangeType rangeType)
  {
    // Uses the layer scale stored at apply time, which is 0 after removal.
    return TrackLayer.IsInRange(iData, trackLayerScale, playerTfsBack, playerTf, bufferRange, rangeType);
  }

  /// <summary>
  /// Explicit interface members hand back Unity's own transform and gameObject, not the cached
  /// fields.
  /// </summary>
  Transform ITrackView.transform { get { return transform; } }
  GameObject ITrackView.gameObject { get { return gameObject; } }
}
