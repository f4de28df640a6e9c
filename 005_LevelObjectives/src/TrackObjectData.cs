using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[TrackOptimiserType]
public class TrackObjectData : MonoBehaviour, ITrackObjectData, ValidationUtility.IValidatable, ISerializationCallbackReceiver
{
    [Header("Positioning")]
    [SerializeField][TrackLayerSplinePopup(false)]
    private string _splineName;
    [SerializeField]
    private float _layerSplineDist = 0;
    [SerializeField]
    private Vector2 _splineOffsetPos = Vector2.zero;
    [SerializeField]
    private Vector3 _splineOffsetRot = Vector3.zero;

    [Header("Contiguous Groups")]
    [Tooltip("Used to group multiple TrackObjects as the same grind rail")]
    [SerializeField]
    private string _contiguousGroup;
    [SerializeField]
    private bool _contiguousChild;

    [HideInInspector]
    [SerializeField]
    private string _modelPrefabPath;
    [HideInInspector]
    [SerializeField] 
    private string _collisionPrefabPath;

    [SerializeField] [HideInInspector]
    private float _poolingRangeMin = 0;
    [HideInInspector]
    [SerializeField]
    private float _poolingRangeMax = 0;
    
    // Declared dynamic behaviour's / versions
    [Header("TrackLayer Configurations")]
    [TrackLayerConfig]
    [SerializeField]
    private int _activeConfigs = 0x7FFFFFF;
    [SerializeField]
    [EnumFlags(typeof(DecorationLevelFlags))]
    private DecorationLevelFlags _activeQualities = (DecorationLevelFlags)0x7FFFFFF;

    // ---------------------------------------- accessors

    public string modelPrefabPath
    {
        get { return _modelPrefabPath; }
        set { _modelPrefabPath = value; }
    }

    public string collisionPrefabPath
    {
        get { return _collisionPrefabPath; }
        set { _collisionPrefabPath = value; }
    }

    public bool indestructable
    {
        get { return true; } // Default to indestructable.
    }

    /// Control how track objects are positioned relative to the floor/ceiling splines, and to each other.
    public virtual eTrackObjectSkyMode skyMode
    {
        get { return eTrackObjectSkyMode.Floor; }
    }

    /// Only overridden in the case of a track object that needs some way of being accessible when boosting. Defaults to true.
    public virtual bool visibleDuringBoost
    {
        get { return true; }
    }
    public virtual bool destroyOnBoostEnd
    {
        get { return true; }
    }

    public int activeConfigs
    {
        get { return _activeConfigs; }
        set { _activeConfigs = value; }
    }
    public DecorationLevelFlags activeQualityFlags
    {
        get { return _activeQualities; }
        set { _activeQualities = value; }
    }

    public string splineName
    {
        get { return _splineName; }
        set { _splineName = value; }
    }

    public float layerSplineDist
    {
        get { return _layerSplineDist; }
        set { _layerSplineDist = value; }
    }

    public virtual float poolingRangeMin
    {
        get { return _poolingRangeMin; }
        set { _poolingRangeMin = value; }
    }

    public virtual float poolingRangeMax
    {
        get { return _poolingRangeMax; }
        set { _poolingRangeMax = value; }
    }

    public Vector2 splineOffsetPos
    {
        get { return _splineOffsetPos; }
        set { _splineOffsetPos = value; }
    }

    public Vector3 splineOffsetRot
    {
        get { return _splineOffsetRot; }
        set { _splineOffsetRot = value; }
    }

    public string contiguousGroup
    {
        get { return _contiguousGroup; }
        set { _contiguousGroup = value; }
    }

    public bool contiguousChild
    {
        get { return _contiguousChild; }
        set { _contiguousChild = value; }
    }

    public float chance
    {
        get { return 1; }
    }

    // ---------------------------------------- functions
    
    /// Gets the total layerSplineOffset Position & Rotation
    public virtual void GetTotalSplineOffset(out Vector3 offsetPos, out Quaternion offsetRot)
    {
        offsetPos   = splineOffsetPos;
        offsetRot   = Quaternion.Euler(splineOffsetRot);
    }

    public virtual void AddAssetPoolRequirements(IAssetRequirementBuilder builder, float weight)
    {
        builder.Add(modelPrefabPath);
        builder.Add(collisionPrefabPath);
    }

    public virtual void AddObjectTypeRequirements(IObjectRequirementBuilder builder)
    {
    }

    public virtual void MirrorAboutSpline()
    {
        TrackSystemHelper.TryMirrorAssetPath(_modelPrefabPath, out _modelPrefabPath);
        TrackSystemHelper.TryMirrorAssetPath(_collisionPrefabPath, out _collisionPrefabPath);
        splineOffsetPos = new Vector2(-splineOffsetPos.x, splineOffsetPos.y);
        splineOffsetRot = QuaternionExtenstions.MirrorYZPlane(Quaternion.Euler(splineOffsetRot)).eulerAngles;
    }

    public virtual void RunValidation()
    {
        if (!string.IsNullOrEmpty(collisionPrefabPath) && string.IsNullOrEmpty(modelPrefabPath))
            throw new ValidationException("Has collider without model " + name, gameObject);
    }

    // Since there is no default access system for specifying BitFlag enums as bitflags when normally using it as a flag enum, this is simply to remedy this.
    public void OnAfterDeserialize()
    {
        if (_activeQualities == (DecorationLevelFlags)0) //Because the Editor EnumFlags function doesn't support storing negative of this flag value.
            _activeQualities = (DecorationLevelFlags)int.MaxValue;
    }
    public void OnBeforeSerialize()
    {
    }

    string ITrackObjectData.name
    {
        get { return name; }
        set { name = value; }
    }
    GameObject ITrackObjectData.gameObject
    {
        get { return gameObject; }
    }
    Transform ITrackObjectData.transform
    {
        get { return transform; }
    }
}
