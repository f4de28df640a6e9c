using System;
using System.Diagnostics;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class TrackObjectCollision : MonoBehaviour, ValidationUtility.IValidatable
{
    public const string kGrindGroupPrefix = "Grind:";

    protected const int kDestructableCoins = 5;
    protected const string kDestructableParticles = "InvincibleHit";
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TrackObjectModel _trackObjectModel;
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public GameObject _gameObject;

    public string metricDeathName;
	public bool destructable = true;
    public const string kPreserveColliderNamesToolTip =
        "This assumes the object won't be grindable as it stops the grind groups working on this object, so you won't build up your grind multiplier. But is useful for some special colliders";
    [Tooltip(kPreserveColliderNamesToolTip)]
    public bool preserveColliderNames;

    private Collider[] _trackObjectColliders;
    private string[] _colliderNamesCache;
    private bool _inited;

    // callback for when added to the track
    public Action<TrackObjectCollision> OnAppliedToTrack;
    // callback for when removed from the track
    public Action<TrackObjectCollision> OnRemovedFromTrack;

    public TrackObjectModel trackObjectModel
    {
        get { return _trackObjectModel; }
        protected set { _trackObjectModel = value; }
    }

    protected virtual void Awake()
    {
        _transform  = transform;
        _gameObject = gameObject;

        _trackObjectColliders = _gameObject.GetComponentsInChildren<Collider>(true);
        int numColliders = _trackObjectColliders.Length;
        _colliderNamesCache = new string[numColliders];
        for (int i = 0; i < _trackObjectColliders.Length; i++)
        {
            _colliderNamesCache[i] = _trackObjectColliders[i].name;
        }
    }

    public virtual void AppliedToTrack(TrackObjectModel trackObjectModel)
    {
        this.trackObjectModel = trackObjectModel;

        if (OnAppliedToTrack != null)
            OnAppliedToTrack(this);
        _inited = true;
    }

    public virtual void RemovedFromTrack()
    {
        if (OnRemovedFromTrack != null)
            OnRemovedFromTrack(this);
        trackObjectModel = null;
        _inited = false;
    }

    public virtual void RunValidation()
    {
        if (gameObject.GetComponentsInChildren<MeshCollider>(true).Length > 0)
            throw new ValidationException("I shouldn't have any mesh colliders", gameObject);

        if (string.IsNullOrEmpty(metricDeathName))
            throw new ValidationException("Assign metric name", gameObject);
    }

    public void ResetColliderNames()
    {
        if (!preserveColliderNames)
            SetGrindGroup(null);
    }

    public void SetGrindGroup(string grindGroup)
    {
        if (!string.IsNullOrEmpty(grindGroup))
        {
            string newName = kGrindGroupPrefix + grindGroup;
            for (int i = 0; i < _trackObjectColliders.Length; i++)
            {
                _trackObjectColliders[i].name = newName;
            }
        }
        else
        {
            for (int i = 0; i < _trackObjectColliders.Length; i++)
            {
                _trackObjectColliders[i].name = _colliderNamesCache[i];
            }
        }
    }

    public static string FindGrindGroup(Collider collider)
    {
        if (collider.name.StartsWith(kGrindGroupPrefix))
            return collider.name.Substring(6);
        return null;
    }


    protected virtual void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    protected virtual void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    protected virtual void DrawGizmos(bool selected)
    {
    }
}
