/*
 * Places a track object on a named spline of its parent track, and loads or unloads its themed
 * model and collision prefabs as it enters or leaves a range along the track. OnAppliedToTrack
 * must run first: it stores the track, provider, layer cache, data, theme context and layer scale,
 * then positions and orients the transform on the spline. UpdateAssetsInRange then compares range
 * status with whether asset tokens are held, and calls TakeModel or ReturnModel only when the two
 * differ. OnRemovalFromTrack gives back any held assets and drops every reference, and invincible
 * hits hide the collision asset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrackObjectTrackView : MonoBehaviour, ITrackObjectTrackView, IInvincibleHitReceiver, ITrackView
{
    /// <summary>
    /// Assigned by OnAppliedToTrack through a cast, so any ITrackObjectData that is not a
    /// TrackObjectData throws there.
    /// </summary>
    public TrackObjectData data;

    /// <summary>
    /// Filled in Awake and used in place of the component properties by every later method.
    /// </summary>
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public GameObject _gameObject;
    protected TrackLayerCache trackLayerCache;
    protected TrackServiceProvider serviceProvider;
    protected AssetToken modelToken;
    protected AssetToken collisionToken;

    protected TrackObjectModel model;
    protected TrackObjectCollision collision;

    protected ICurvyBaked spline;
    protected ResourceMan.Context themeContext;

    public ITrackObjectData iData => data;
    public TrackBase parentTrack { get; protected set; }

    protected float trackLayerScale;

    public float trackSplineDist;
    public float trackSplineTf;

    protected virtual void OnDrawGizmos ()
    {
        DrawGizmos (false);
    }

    protected virtual void OnDrawGizmosSelected ()
    {
        DrawGizmos (true);
    }

    protected virtual void DrawGizmos (bool selected)
    {
        // A shared static flag hides the gizmos of every track view at once.
        if (TrackSystemHelper.hideTrackGizmos) {
            return;
        }
        DrawGizmoBase (selected, this);
    }

    /// <summary>
    /// Draws a blue wire sphere of radius 1 at the view's world position, with the gizmo matrix
    /// reset so no earlier transform distorts it.
    /// </summary>
    public static void DrawGizmoBase (bool selected, ITrackView view)
    {
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere (view.transform.position, 1f);
    }

    /// <summary>
    /// True while either pooled asset is held. If the data names neither prefab, this stays false,
    /// so each in-range update calls TakeModel again and it takes nothing.
    /// </summary>
    public virtual bool hasModels => modelToken != null || collisionToken != null;

    protected virtual void Awake ()
    {
        _transform = transform;
        _gameObject = gameObject;
    }

    public virtual void OnAppliedToTrack (TrackBase track, TrackServiceProvider provider, TrackLayerCache layerCache, ResourceMan.Context context, ITrackObjectData objectData, float splineDist, float layerDist, float layerScale)
    {
        parentTrack = track;
        serviceProvider = provider;
        trackLayerCache = layerCache;
        data = (TrackObjectData)objectData;
        themeContext = context;
        trackLayerScale = layerScale;
        spline = track.GetCachedSpline (data.splineName);
        // On a missing spline the method stops before computing distances, so the transform keeps
        // its previous placement.
        if (spline == null) {
            Debug.LogError (name + " cant find spline '" + data.splineName + "' on track " + track.name, _gameObject);
            return;
        }
        // The object's own distance is scaled with its layer and added to the layer's start, e.g.
        // splineDist 100, layerScale 2, layerSplineDist 5 gives 110, which is then converted to a
        // spline TF value.
        trackSplineDist = splineDist + (layerScale * data.layerSplineDist);
        trackSplineTf = spline.DistanceToTF (trackSplineDist);
        Vector3 offset;
        Quaternion rotation;
        data.GetTotalSplineOffset (out offset, out rotation);
        Quaternion rot = spline.GetOrientationFast (trackSplineTf);
        // The data's offset is rotated by the spline orientation, so it is measured in the
        // spline's local frame rather than in world axes.
        _transform.position = spline.InterpolateFast (trackSplineTf) + (rot * offset);
        _transform.rotation = rot * rotation;

    }

    public virtual void OnRemovalFromTrack ()
    {
        // Pooled assets are handed back through their tokens before the references they depend on
        // are cleared.
        if (hasModels) {
            ReturnModel ();
        }
        data = null;
        themeContext = null;

        serviceProvider = null;
        parentTrack = null;
        spline = null;
        trackLayerCache = null;
        serviceProvider = null;
    }

    public virtual void UpdateAssetsInRange (float rangeStart, float rangeEnd, float padding)
    {
        bool inRange = TrackLayer.IsInRange (data, trackLayerScale, rangeStart, rangeEnd, padding, TrackLayer.RangeType.Partial);
        // Only a change in range status acts, so an asset is never taken twice or returned when
        // none is held.
        if (inRange != hasModels) {
            if (inRange) {
                TakeModel ();
            } else {
                ReturnModel ();
            }
        }
    }
    protected virtual void TakeModel ()
    {
        if (!string.IsNullOrEmpty (data.modelPrefabPath))
        {
            serviceProvider.themedAssetProvider.TakeAsset (data.modelPrefabPath, themeContext, out modelToken);
            model = modelToken.GetCachedComponent<TrackObjectModel> ();
            modelToken.assetTransform.parent = _transform;
            modelToken.assetTransform.localPosition = Vector3.zero;
            modelToken.assetTransform.localRotation = Quaternion.identity;
            // Only local Z is stretched by the layer scale, the same factor used for the spline
            // distance in OnAppliedToTrack.
            modelToken.assetTransform.localScale = new Vector3 (1f, 1f, trackLayerScale);
            modelToken.assetGameObject.SetActive (true);
        }
        if (!string.IsNullOrEmpty (data.collisionPrefabPath))
        {
            serviceProvider.themedAssetProvider.TakeAsset (data.collisionPrefabPath, themeContext, out collisionToken);
            collision = collisionToken.GetCachedComponent<TrackObjectCollision> ();
            // The grind group is applied from the data's contiguous group unless the collision
            // prefab asks to keep its collider names.
            if (!collision.preserveColliderNames) {
                collision.SetGrindGroup (data.contiguousGroup);
            }
            collisionToken.assetTransform.parent = _transform;
            collisionToken.assetTransform.localPosition = Vector3.zero;
            collisionToken.assetTransform.localRotation = Quaternion.identity;
            collisionToken.assetTransform.localScale = new Vector3 (1f, 1f, trackLayerScale);
            collisionToken.assetGameObject.SetActive (true);
        }
        // Model and collision are linked to each other only after both have been taken, and either
        // may be null.
        if (model != null) {
            model.AppliedToTrack (collision);
        }
        if (collision != null) {
            collision.AppliedToTrack (model);
        }
    }

    protected virtual void ReturnModel ()
    {
        // Collision is released before the model, and each token and its component field are
        // cleared together so hasModels turns false.
        if (collisionToken != null) {
            collision.RemovedFromTrack ();
            collisionToken.Return ();
            collisionToken = null; collision = null;
        }
        if (modelToken != null) {
            model.RemovedFromTrack ();
            modelToken.Return ();
            modelToken = null; model = null;
        }
    }

    /// <summary>
    /// Unlike UpdateAssetsInRange, which always tests a partial overlap, the caller picks the range
    /// type here.
    /// </summary>
    public bool HasAssetsInRange (float rangeStart, float rangeEnd, float padding, TrackLayer.RangeType rangeType) =>
        TrackLayer.IsInRange (data, trackLayerScale, rangeStart, rangeEnd, padding, rangeType);

    /// <summary>
    /// The collision object is only deactivated, not returned, so its token stays held until
    /// ReturnModel runs. A non-silent hit also adds an ObjectDisappear component to the model.
    /// </summary>
    public void OnInvincibleHit (bool silent) {
        if (collisionToken != null) {
            collisionToken.assetGameObject.SetActive (false);
        }
        if (!silent) {
            if (model != null) {
                model._gameObject.AddComponent<ObjectDisappear>();
            }
        }
    }
    public virtual void OnInvincibleHit () {
        OnInvincibleHit (false);
    }
    /// <summary>
    /// Explicit interface members forward to the Component properties.
    /// </summary>
    Transform ITrackView.transform => transform;
    GameObject ITrackView.gameObject => gameObject;
}
