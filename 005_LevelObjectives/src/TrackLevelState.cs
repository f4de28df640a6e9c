/*
 * Runs a fixed, pre-built level as a track controller state. When pushed, it sets pickup limits,
 * builds every lane item of the level into the track builder in one pass, then moves the current
 * node to the player and updates the track objects around them. Each update finds the player's
 * node again and, when m_UpdateTrackObjects is set, refreshes the track objects. The player's
 * position comes only from the PlayerPosition delegate given to Create, so that delegate must be
 * usable before OnPush runs.
 */
using Competitions;
using EndlessTrack.Controller;
using BrivaRo.Random;
using PickupLimits;
using System;
using UnityEngine;

public class TrackLevelState : TrackControllerState
{
    protected TrackLevelState.PlayerPosition m_GetPlayerPositionFunc;
    protected TrackLevelData m_Level;
    /// <summary>
    /// Speed given to queued tracks whose own speed is -1.
    /// </summary>
    protected int m_TrackLayerConfigSpeed;
    /// <summary>
    /// Sum of the approximate lengths of all tracks built by FastForwardToEndOfLevel.
    /// </summary>
    protected float m_TotalLength;
    /// <summary>
    /// Longest total track length the state supports; it also sets the ranges passed when updating
    /// track objects.
    /// </summary>
    protected float m_MaxTrackLength;
    [SerializeField]
    protected bool m_UpdateTrackObjects;

    protected TrackLevelStateData Data => (TrackLevelStateData) base.Data;

    protected TrackController TrackController => (TrackController) base.TrackController;

    protected TrackBuilder TrackBuilder { get; private set; }

    /// <summary>
    /// Factory used instead of a constructor; it caches the controller's TrackBuilder so later
    /// calls don't need to fetch it.
    /// </summary>
    public static TrackLevelState Create(
      TrackController _ctrl,
      TrackLevelStateData _data,
      TrackLevelData _level,
      int _levelTrackConfigSpeed,
      TrackLevelState.PlayerPosition _getPositionFunc,
      float _maxTrackLength)
    {
        TrackLevelState trackLevelState = TrackLevelState.CreateState<TrackLevelState>(_ctrl, _data);
        trackLevelState.m_GetPlayerPositionFunc = _getPositionFunc;
        trackLevelState.TrackBuilder = trackLevelState.TrackController.TrackBuilder;
        trackLevelState.m_Level = _level;
        trackLevelState.m_TrackLayerConfigSpeed = _levelTrackConfigSpeed;
        trackLevelState.m_MaxTrackLength = _maxTrackLength;
        return trackLevelState;
    }

    public override void UpdateState()
    {
        base.UpdateState();
        this.UpdatePlayerProgress();
        if (!this.m_UpdateTrackObjects)
            return;
        this.UpdateTrackObjects();
    }

    /// <summary>
    /// Returns true only when a closest node was found and differs from the current one; in that
    /// case that node becomes current.
    /// </summary>
    private bool UpdatePlayerProgress()
    {
        TrackNode _closestTrack;
        float _trackTraversed;
        if (!this.TrackBuilder.FindClosestNodeFast(this.m_GetPlayerPositionFunc().z, out _closestTrack, out _trackTraversed) || this.TrackBuilder.currentNode == _closestTrack)
            return false;
        this.TrackBuilder.SetCurrentNode(_closestTrack, 9999);
        return true;
    }

    public override void OnPush()
    {
        base.OnPush();
        if (this.m_Level.PickupLimits != null && this.m_Level.PickupLimits.Length != 0)
        {
            // The edits below go into a new array, not into the level asset's own PickupLimits
            // array.
            PickupLimitData[] pickupLimits = new PickupLimitData[this.m_Level.PickupLimits.Length];
            Array.Copy(this.m_Level.PickupLimits, pickupLimits, pickupLimits.Length);
            for (int index = 0; index < pickupLimits.Length; ++index)
            {
                BrivaRo.PickupManager.FFPickupDefinition pickupDefition = pickupLimits[index].LoadPickupDefition();
                if (pickupDefition is SparksPickup)
                {
                    PickupLimitData pickupLimitData = pickupLimits[index];
                    // Spark limits become 0 while the competition is in qualifying; otherwise the
                    // perk's score bonus is added. For example, a limit of 5 with a bonus of 2
                    // becomes 7.
                    pickupLimitData.MaxNumberInLevel = SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.State != Competitions.CompetitionState.Qualifying ? pickupLimitData.MaxNumberInLevel + SingletonMonoBehaviour<PerkController>.Instance.GetScoreBonus(typeof (Perk_SparkHunter)) : 0;
                    pickupLimits[index] = pickupLimitData;
                }
            }
            SingletonMonoBehaviour<PickupLimiter>.Instance.SetPickupLimits(pickupLimits);
        }
        else
        {
            // Even without limits, an empty array is still passed, so the limiter is always given
            // a set.
            MoonBug.LogWarning("No pickup limits were loaded for this level. Level is: " + this.m_Level.name, Application.isEditor);
            SingletonMonoBehaviour<PickupLimiter>.Instance.SetPickupLimits(new PickupLimitData[0]);
        }
        // Order matters here: limits are set before the tracks are built, the player's node is
        // found before objects are updated, and limits are applied last, after the track objects
        // are updated.
        this.m_TotalLength = this.FastForwardToEndOfLevel();
        this.UpdatePlayerProgress();
        this.UpdateTrackObjects();
        SingletonMonoBehaviour<PickupLimiter>.Instance.ApplyPickupLimits();
    }

    /// <summary>
    /// Active tracks are culled before the base state is popped.
    /// </summary>
    public override void OnPop()
    {
        this.TrackBuilder.CullActiveTracks();
        base.OnPop();
    }

    /// <summary>
    /// Enqueues each lane item in order into one queue sized to the number of lane items. It then
    /// drains the queue into the track builder, summing the approximate lengths. Each enqueue gets
    /// a new, unseeded System.Random, so its choices can differ between runs. When the total
    /// exceeds m_MaxTrackLength it logs an error but still returns the length.
    /// </summary>
    private float FastForwardToEndOfLevel()
    {
        float totalLength = 0.0f;
        CyclicQueue<TrackQueueItem> cyclicQueue = new CyclicQueue<TrackQueueItem>(this.m_Level.LaneItems.Length);
        QueueConstructor queueConstructor = new QueueConstructor(512, QueueConstructor.LogReporting.DetailedLayerRejections);
        for (int index = 0; index < this.m_Level.LaneItems.Length; ++index)
        {
            int size = 0;
            queueConstructor.EnqueueTracks(ref cyclicQueue, ref size, new FFSystemRandom(new System.Random()), this.TrackBuilder, this.m_Level.ThemeContext, -1f, 1, default(TrackCategory), default(TrackCategory), QueueConstructor.LayerType.LaneItems, default(LayerCategory), default(LayerCategory), default(LayerCategory), default(LayerCategory), default(LayerCategory), default(LayerCategory), default(LayerCategory), default(LayerCategory), null, this.m_Level.LaneItems[index], null, null, QueueConstructor.ErrorReport.Any);
        }
        while (cyclicQueue.count > 0)
        {
            TrackQueueItem item = cyclicQueue.PopFront();
            totalLength += item.approxLength;
            // -1 marks an item with no speed of its own, so it takes the level's configured speed
            // instead.
            if (item.speed == -1f)
                item.speed = this.m_TrackLayerConfigSpeed;
            this.TrackBuilder.AddTrack(item, 0);
        }
        if (totalLength > this.m_MaxTrackLength)
            Debug.LogError(string.Format("Currently, TrackLevelStates can only play tracks up to {2}m. Level {0} is {1}m in total length. Please re-export Meta or increase maxTrackLevelLength in the DecorationLevelSettings", this.m_Level.name, totalLength, this.m_MaxTrackLength), this.Data);
        return totalLength;
    }

    /// <summary>
    /// Ranges are measured from the root node rather than the current node, and the cull offset is
    /// how far the player is past the root. For example, player z 130, root z 100 and a maximum of
    /// 500 give an offset of 30, so the range arguments passed are 470 and 30.001.
    /// </summary>
    public void UpdateTrackObjects()
    {
        float _trackCullOffset;
        Vector3 playerPos = this.m_GetPlayerPositionFunc();
        float _playerWorldZ = playerPos.z;
        TrackNode _closestTrack;
        float _trackTraversed;
        this.TrackBuilder.FindClosestNodeFast(_playerWorldZ, out _closestTrack, out _trackTraversed);
        this.TrackBuilder.SetCurrentNode(_closestTrack, 999);
        float _progressInTrack = this.TrackBuilder.currentNode.GetApproximateLengthFromTravelInTrack(_trackTraversed);
        TrackNode rootNode = this.TrackBuilder.currentNode.FindRoot();
        _trackCullOffset = _playerWorldZ - rootNode.transform.position.z;
        this.TrackBuilder.currentNode.UpdateNodeTree(_progressInTrack, this.m_MaxTrackLength - _trackCullOffset, _trackCullOffset + 0.001f, this.m_MaxTrackLength - _trackCullOffset, _trackCullOffset + 0.001f, TrackLayer.RangeType.Partial, TrackNode.LayerMgrFlags.All);
    }

    /// <summary>
    /// Supplies the player's current position; only its z value is used here.
    /// </summary>
    public delegate Vector3 PlayerPosition();
}
