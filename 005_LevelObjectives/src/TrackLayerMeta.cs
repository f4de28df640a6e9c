/*
 * Builds and holds per-layer metadata for track generation. Initialise filters the layer prefab's
 * track object data into one ConfigCache per configuration and prepares a shuffled rotation of the
 * configuration indices not marked ignore. AddTrack and AddRejectedTrack then record, per track
 * path, either a TrackLayerCache or the reasons the track was refused, and TryGetTrackLayerCache
 * reads both back. DequeueConfigIdx walks the rotation to find the next configuration whose speed
 * range allows a given speed. Initialise must run before the other members, since it creates the
 * dictionaries and arrays they use.
 */
using BrivaRo.Random;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TrackLayerMeta
{
    [ResourceMan.ResManAsset(null, ".prefab", null, new string[] { }, new string[] { })]
    public string layerPath;
    public TrackLayer layerPrefab;
    /// <summary>
    /// Largest iteration count of any added track; AddTrack only ever raises it.
    /// </summary>
    public int maxLayerRepetition;
    /// <summary>
    /// Longest track length of any added track; AddTrack only ever raises it.
    /// </summary>
    public float maxTrackLength;
    public DecorationLevel decorationLevel;
    public Dictionary<string, TrackLayerCache> trackLayerCaches;
    public Dictionary<string, TrackLayerMatrix.SkippedReason> rejectedTrackReasons;
    /// <summary>
    /// One entry per configuration of the layer prefab, indexed by configuration index, including
    /// ignored configurations.
    /// </summary>
    private TrackLayerMeta.ConfigCache[] configCaches;
    public Dictionary<string, int> assetRequirements;
    public Dictionary<Type, int> objectRequirements;
    /// <summary>
    /// Rotation of the indices of configurations not marked ignore, read cyclically from
    /// configOrderPos.
    /// </summary>
    private int[] configOrder;
    /// <summary>
    /// Current read position in configOrder, kept in the range 0 to Length - 1 whenever the array
    /// is non-empty.
    /// </summary>
    private int configOrderPos;

    public void Initialise(
      string _layerPath,
      TrackLayer _layerPrefab,
      DecorationLevel _decorationLevel,
      IFenleZo _deterministicRand)
    {
        this.decorationLevel = _decorationLevel;
        this.trackLayerCaches = new Dictionary<string, TrackLayerCache>();
        this.rejectedTrackReasons = new Dictionary<string, TrackLayerMatrix.SkippedReason>();
        this.layerPath = _layerPath;
        this.layerPrefab = _layerPrefab;
        this.configCaches = new TrackLayerMeta.ConfigCache[_layerPrefab.configurationCount];
        List<ITrackObjectData> allTrackData = _layerPrefab.GetAllTrackData(true);
        List<ITrackObjectData> trackObjectDataList;
        // For each configuration, keep the data that is active under that configuration's bit flag
        // at this decoration level. For example, configuration 2 tests flag 1 << 2 = 4. The
        // filtered list keeps the order of allTrackData.
        for (int configIdx = 0; configIdx < _layerPrefab.configurationCount; ++configIdx)
        {
            this.configCaches[configIdx] = new TrackLayerMeta.ConfigCache();
            trackObjectDataList = new List<ITrackObjectData>(allTrackData.Count);
            for (int dataIdx = 0; dataIdx < allTrackData.Count; ++dataIdx)
            {
                if (TrackLayer.IsTrackDataActive(allTrackData[dataIdx], 1 << configIdx, _decorationLevel))
                    trackObjectDataList.Add(allTrackData[dataIdx]);
            }
            this.configCaches[configIdx].Set(this.layerPrefab, configIdx, _decorationLevel, trackObjectDataList);
        }
        // Ignored configurations still get a ConfigCache above but are left out of the rotation,
        // so DequeueConfigIdx never returns them.
        List<int> nonIgnoredConfigIdxs = new List<int>();
        for (int configurationIndex = 0; configurationIndex < _layerPrefab.configurationCount; ++configurationIndex)
        {
            if (!_layerPrefab.GetConfiguration(configurationIndex).ignore)
                nonIgnoredConfigIdxs.Add(configurationIndex);
        }
        this.configOrder = nonIgnoredConfigIdxs.ToArray();
        this.configOrderPos = 0;
        // The position is reset to 0 before shuffling because ShuffleConfigOrder reads the entry
        // at the current position.
        this.ShuffleConfigOrder(_deterministicRand);
    }

    public TrackLayerMeta.ConfigCache GetConfigCache(int _configIdx)
    {
        return this.configCaches[_configIdx];
    }

    /// <summary>
    /// Shuffles the rotation in place with the given random source. If the entry at the current
    /// position is the same index it was before the shuffle, the position moves on one step so the
    /// next read starts elsewhere. Arrays of zero or one entry are left unchanged.
    /// </summary>
    public void ShuffleConfigOrder(IFenleZo _deterministicRand)
    {
        if (this.configOrder.Length <= 1)
            return;
        int previousConfigIdx = this.configOrder[this.configOrderPos];
        FenleZoUtils.Shuffle<int>(_deterministicRand, this.configOrder);
        if (this.configOrder[this.configOrderPos] != previousConfigIdx)
            return;
        this.NextConfigOrder();
    }

    /// <summary>
    /// Sorts the rotation back into ascending order and resets the position before shuffling, so
    /// the result depends only on the random source's state and not on any earlier shuffle.
    /// </summary>
    public void ShuffleConfigsDeterministic(IFenleZo _deterministicRand)
    {
        this.configOrder = this.configOrder.OrderBy(i => i).ToArray();
        this.configOrderPos = 0;
        this.ShuffleConfigOrder(_deterministicRand);
    }

    /// <summary>
    /// Returns the index at the current position and then advances the position, wrapping at the
    /// end; returns -1 when the rotation is empty.
    /// </summary>
    private int NextConfigOrder()
    {
        if (this.configOrder.Length == 0)
            return -1;
        int currentPos = this.configOrderPos;
        this.configOrderPos = (this.configOrderPos + 1) % this.configOrder.Length;
        return this.configOrder[currentPos];
    }

    /// <summary>
    /// The position advances before each read, so the first candidate is the entry after the
    /// current one. For example, configOrder [2, 0, 1] at position 0 checks index 0, then 1, then
    /// 2, and returns the first whose configuration accepts speedLimit, leaving the position on it.
    /// After one full lap with no match it logs an error and returns -1.
    /// </summary>
    public int DequeueConfigIdx(float speedLimit)
    {
        if (this.configOrder.Length == 0)
        {
            Debug.LogError(string.Format("{0} contains no configurations - please check the spline config - each lane should pair with a config with same laneName and configName TrackLayerConfigInfo", this.layerPath), this.layerPrefab.gameObject);
            return -1;
        }
        for (int index = 0; index < this.configOrder.Length; ++index)
        {
            this.configOrderPos = (this.configOrderPos + 1) % this.configOrder.Length;
            int configIdx = this.configOrder[this.configOrderPos];
            if (this.layerPrefab.GetConfiguration(configIdx).IsSpeedInRange(speedLimit))
                return configIdx;
        }
        Debug.LogError(string.Format("No config that supports a speed of {0} in layer {1}", speedLimit, this.layerPath), this.layerPrefab.gameObject);
        return -1;
    }

    /// <summary>
    /// Clears both requirement tables in place and keeps the dictionary objects; a table that was
    /// never built stays null.
    /// </summary>
    public void ResetCounts()
    {
        Dictionary<string, int> assetReqs = this.assetRequirements;
        if (assetReqs != null)
            assetReqs.Clear();
        Dictionary<Type, int> objectReqs = this.objectRequirements;
        if (objectReqs == null)
            return;
        objectReqs.Clear();
    }

    /// <summary>
    /// Dictionary.Add throws when the path already has a cache, so each track path can be added
    /// only once.
    /// </summary>
    public void AddTrack(string _trackPath, TrackBase _trackPrefab, TrackBase _lastTracksPrefab)
    {
        TrackLayerCache trackLayerCache = new TrackLayerCache(this.layerPath, this.layerPrefab, _trackPath, _trackPrefab, _lastTracksPrefab);
        this.trackLayerCaches.Add(_trackPath, trackLayerCache);
        this.maxLayerRepetition = Mathf.Max(this.maxLayerRepetition, trackLayerCache.iterations);
        this.maxTrackLength = Mathf.Max(this.maxTrackLength, trackLayerCache.trackLength);
    }

    /// <summary>
    /// Repeated rejections of one path are combined with bitwise OR, so the stored value holds
    /// every reason reported for it.
    /// </summary>
    public void AddRejectedTrack(string _trackPath, TrackLayerMatrix.SkippedReason _reason)
    {
        if (this.rejectedTrackReasons.ContainsKey(_trackPath))
            this.rejectedTrackReasons[_trackPath] |= _reason;
        else
            this.rejectedTrackReasons.Add(_trackPath, _reason);
    }

    /// <summary>
    /// Succeeds only for accepted tracks, and then sets rejectedReason to the default value.
    /// Otherwise it returns the recorded reason, or Unknown when the path was never rejected.
    /// </summary>
    public bool TryGetTrackLayerCache(string trackPath, out TrackLayerCache cache, out TrackLayerMatrix.SkippedReason rejectedReason)
    {
        if (this.trackLayerCaches.TryGetValue(trackPath, out cache))
        {
            rejectedReason = default(TrackLayerMatrix.SkippedReason);
            return true;
        }
        if (!this.rejectedTrackReasons.TryGetValue(trackPath, out rejectedReason))
            rejectedReason = TrackLayerMatrix.SkippedReason.Unknown;
        return false;
    }

    /// <summary>
    /// Replaces the current asset requirement table with the one the layer prefab builds, rather
    /// than merging into it.
    /// </summary>
    public void ConstructAssetRequirements(List<ITrackObjectData> _orderedTrackObjectData, DecorationLevel _decorationLevel, float _minDistToMainCam, float _minDistToFollowCam)
    {
        this.assetRequirements = this.layerPrefab.ConstructAssetRequirements(_orderedTrackObjectData, _decorationLevel, _minDistToMainCam, _minDistToFollowCam);
    }

    public void ConstructObjectRequirements(List<ITrackObjectData> _orderedTrackObjectData, DecorationLevel _decorationLevel, float _minDistToMainCam, float _minDistToFollowCam)
    {
        this.objectRequirements = this.layerPrefab.ConstructObjectRequirements(_orderedTrackObjectData, _decorationLevel, _minDistToMainCam, _minDistToFollowCam);
    }

    /// <summary>
    /// Recomputes both maxima from the caches currently held, starting from zero, instead of
    /// returning the running maxLayerRepetition and maxTrackLength fields.
    /// </summary>
    public void GetMaxIterationsAndLength(out int maxIterations, out float maxTrackLength)
    {
        maxIterations = 0;
        maxTrackLength = 0.0f;
        using (Dictionary<string, TrackLayerCache>.Enumerator enumerator = this.trackLayerCaches.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                maxIterations = Mathf.Max(maxIterations, enumerator.Current.Value.iterations);
                maxTrackLength = Mathf.Max(maxTrackLength, enumerator.Current.Value.trackLength);
            }
        }
    }

    public bool HasCacheForTrack(string trackPath)
    {
        return this.trackLayerCaches.ContainsKey(trackPath);
    }

    /// <summary>
    /// A zero mask means no filter on that side. A track matches when it shares a bit with
    /// includingCategories and none with excludingCategories, and the result is true if any cached
    /// track matches.
    /// </summary>
    public bool HasTracks(TrackCategory includingCategories, TrackCategory excludingCategories)
    {
        bool hasMatchingTrack = false;
        using (Dictionary<string, TrackLayerCache>.Enumerator enumerator = this.trackLayerCaches.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                TrackCategory categories = enumerator.Current.Value.trackPrefab.categories;
                if ((includingCategories == 0 || (categories & includingCategories) != 0) && (excludingCategories == 0 || (categories & excludingCategories) == 0))
                    hasMatchingTrack = true;
            }
        }
        return hasMatchingTrack;
    }

    /// <summary>
    /// Per-configuration view of a layer's track object data, together with an index of the list
    /// positions that share each contiguous group name.
    /// </summary>
    public class ConfigCache
    {
        public int configIdx { get; private set; }

        /// <summary>
        /// Bit flag for this configuration, the same flag Initialise used to filter the data. For
        /// example, index 3 gives 8.
        /// </summary>
        public int configFlag => 1 << this.configIdx;

        public List<ITrackObjectData> orderedTrackObjectData { get; private set; }

        public Dictionary<string, List<int>> contiguousGroupIdxs { get; private set; }

        /// <summary>
        /// Stores the list as given. For each distinct non-empty group name, it records every
        /// position in the list that holds that name. For example, groups [A, none, A, B] give A →
        /// [0, 2] and B → [3]. Each group is scanned once, when its first member is reached.
        /// </summary>
        public void Set(TrackLayer _prefab, int _configIdx, DecorationLevel _decorationLevel, List<ITrackObjectData> _trackObjectDataList)
        {
            this.configIdx = _configIdx;
            this.orderedTrackObjectData = _trackObjectDataList;
            this.contiguousGroupIdxs = new Dictionary<string, List<int>>();
            for (int dataIdx = 0; dataIdx < this.orderedTrackObjectData.Count; ++dataIdx)
            {
                ITrackObjectData trackObjectData = this.orderedTrackObjectData[dataIdx];
                if (!string.IsNullOrEmpty(trackObjectData.contiguousGroup) && !this.contiguousGroupIdxs.ContainsKey(trackObjectData.contiguousGroup))
                {
                    List<int> groupIdxs = new List<int>();
                    for (int otherIdx = 0; otherIdx < this.orderedTrackObjectData.Count; ++otherIdx)
                    {
                        ITrackObjectData otherData = this.orderedTrackObjectData[otherIdx];
                        if (otherData.contiguousGroup == trackObjectData.contiguousGroup)
                            groupIdxs.Add(otherIdx);
                    }
                    this.contiguousGroupIdxs.Add(trackObjectData.contiguousGroup, groupIdxs);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the key has no group.
        /// </summary>
        public List<int> GetDataIndexesForGroup(string _key)
        {
            List<int> groupIdxs;
            return this.contiguousGroupIdxs.TryGetValue(_key, out groupIdxs) ? groupIdxs : null;
        }
    }
}
