using System;
using UnityEngine;
using System.Diagnostics;
using MiscUtil.Collections.Extensions;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class TriggerObjectTrackView : MonoBehaviour, ITrackObjectTrackView, IInvincibleHitReceiver, ITrackView
{
    #region Interfaces/Inheritance
    public ITrackObjectData iData { get { return data; } }
    #endregion Interfaces/Inheritance

	#region Members
	[HideInInspector]
	public Transform _transform;
	[HideInInspector]
	public GameObject _gameObject;

	public TriggerObjectData data;
    #endregion Members

    #region Properties
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    BoxCollider _trigger;

    protected BoxCollider trigger { get { return _trigger; } }
    void SetTrigger(BoxCollider coin) { _trigger = coin; }

    public TrackBase parentTrack { get; protected set; }

    protected float trackSplineTf;

    protected float trackLayerScale;
    #endregion Properties

    #region Serializable Fields
    [SerializeField]
    int triggerCount = 0;
    #endregion Serializable Fields

    #region Methods
    protected virtual void Awake()
    {
        _transform = transform;
        _gameObject = gameObject;

        if (trigger == null)
        {
            SetTrigger(_gameObject.GetComponent<BoxCollider>());
            if (trigger == null)
            {
                SetTrigger(_gameObject.AddComponent<BoxCollider>());
            }
        }
    }

    public virtual void OnAppliedToTrack(TrackBase TrackInstance, TrackServiceProvider TrackServices, TrackLayerCache TrackCache, ResourceMan.Context Context, ITrackObjectData iData, float trackSplineDist, float TrackLength, float TrackScale)
    {
        parentTrack = TrackInstance;
        data = (TriggerObjectData)iData;

        trackLayerScale = TrackScale;

        ICurvyBaked spline = TrackInstance.GetCachedSpline(data.splineName);

        float coinTrackDist = trackSplineDist + TrackScale * data.layerSplineDist;
        trackSplineTf = spline.DistanceToTF(coinTrackDist);

        Vector3 totalObjPos;
        Quaternion totalObjRot;
        data.GetTotalSplineOffset(out totalObjPos, out totalObjRot);
        Quaternion splineRot = spline.GetOrientationFast(trackSplineTf);
        _transform.position = spline.InterpolateFast(trackSplineTf) + splineRot * totalObjPos;
        _transform.rotation = splineRot * totalObjRot;

        _gameObject.layer = data.layer;
        _gameObject.tag = data.triggerTag;

        trigger.size = data.size;

        trigger.center = Vector3.zero;
        trigger.enabled = true;
        trigger.isTrigger = true;
        trigger.name = data.triggerName;

        triggerCount = 0;

        SingletonMonoBehaviour<GameController>.Instance.OnPlayerDirectionChanged += OnPlayerDirectionChanged;
    }

    void OnPlayerDirectionChanged(bool Forwards)
    {
        if (data.directionMode != TriggerObjectData.eDirectionMode.All && IsDisabled() == false)
        {
            gameObject.SetActive((data.directionMode == TriggerObjectData.eDirectionMode.Forwards && Forwards == true) || (data.directionMode == TriggerObjectData.eDirectionMode.Reverse && Forwards == false));
        }
    }

    public void OnRemovalFromTrack()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnPlayerDirectionChanged -= OnPlayerDirectionChanged;
        data = null;
        parentTrack = null;
        data = null;
    }

    public virtual void OnInvincibleHit()
    {
        _gameObject.SetActive(false);
    }
    #endregion Methods

    #region Trigger Count Methods
    bool IsDisabled()
    {
        return data.maxTriggerCount > 0 && triggerCount >= data.maxTriggerCount;
    }

    public void OnTriggerEnter(Collider other)
    {
        triggerCount += 1;
        if (IsDisabled() == true)
        {
            trigger.enabled = false;
        }
    }
    #endregion Trigger Count methods

    #region ITrackView implementation
    /// <summary>
    /// Update values when assets change.
    /// </summary>
    public void UpdateAssetsInRange(float trackSplineDist, float TrackLength, float TrackScale)
    {
    }

    public bool HasAssetsInRange(float trackSplineDist, float TrackLength, float TrackScale, TrackLayer.RangeType rangeType)
    {
        return TrackLayer.IsInRange(data, trackLayerScale, trackSplineDist, TrackLength, TrackScale, rangeType);
    }

    Transform ITrackView.transform
    {
        get { return transform; }
    }

    GameObject ITrackView.gameObject
    {
        get { return gameObject; }
    }
    #endregion ITrackView implementation
}
