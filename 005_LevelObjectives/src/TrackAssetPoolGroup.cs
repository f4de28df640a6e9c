/*
 * Keeps a set of object pools keyed by asset URI under one component, each pool parented to its
 * own child GameObject. _map holds each pool once under the URI it was created with, while
 * _instanceMap holds the same pools plus alias URIs from AddAssetPoolMap, so either URI reaches
 * one pool. UpdateInstanceCounts is a coroutine that runs each matching pool's instance update
 * within a yield budget, then drops pools whose target count is zero. DestroyPools tears down
 * every pool and empties both maps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

public class TrackAssetPoolGroup : MonoBehaviour {
    /// <summary>
    /// Flag values combine, so kUpdateTypeAll asks for both adding and destroying in one pass.
    /// </summary>
    [Flags]
    public enum UpdateType {
        Add = 1,
        Destroy = 1 << 1
    }

    public const UpdateType kUpdateTypeAll = UpdateType.Add | UpdateType.Destroy;

    /// <summary>
    /// When set, every new pool starts with one instance, and the flag is handed to the pool.
    /// </summary>
    public bool debugAutoGrowAssetPools;

    private Dictionary<string, AssetPool> _map = new Dictionary<string, AssetPool>();
    private Dictionary<string, AssetPool> _instanceMap = new Dictionary<string, AssetPool>();

    /// <summary>
    /// A URI already present in either map makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public AssetPool AddAssetPool(Object asset, string uri, int initialCount) {
        if (debugAutoGrowAssetPools) {
            initialCount = 1;
        }

        var parent = new GameObject(ResourceMan.ResMan.PrettyAssetName(uri)).transform;
        parent.parent = transform;
        var assetPool = new AssetPool(asset, initialCount, parent, debugAutoGrowAssetPools);
        _map.Add(uri, assetPool);
        _instanceMap.Add(uri, assetPool);
        return assetPool;
    }

    public AssetPool AddAssetPool(IAssetFactory factory, string uri, int initialCount) {
        if (debugAutoGrowAssetPools) {
            initialCount = 1;
        }
        var parent = new GameObject(ResourceMan.ResMan.PrettyAssetName(uri)).transform;
        parent.parent = transform;
        var assetPool = new AssetPool(factory, uri, initialCount, parent, debugAutoGrowAssetPools);
        _map.Add(uri, assetPool);
        _instanceMap.Add(uri, assetPool);
        return assetPool;
    }

    /// <summary>
    /// The target must be a URI a pool was created with, not another alias; an alias key already in
    /// use is logged and ignored.
    /// </summary>
    public void AddAssetPoolMap(string uri, string alternativeUri) {
        AssetPool pool;
        if (!_map.TryGetValue(uri, out pool)) {
            DebugUtil.LogError("Can't create instance map from " + uri + " to " + alternativeUri, gameObject);
            return;
        }

        if (_instanceMap.ContainsKey(alternativeUri)) {
            DebugUtil.LogError("Instance map already contains alt uri: " + alternativeUri, gameObject);
            return;
        }

        _instanceMap.Add(alternativeUri, pool);
    }

    public void ResetAllTargetInstances() {
        foreach (KeyValuePair<string, AssetPool> kvp in _map) {
            kvp.Value.targetInstanceCount = 0;
        }
    }

    public void ResetHighWatermarkUsage() {
        foreach (KeyValuePair<string, AssetPool> kvp in _map) {
            kvp.Value.ResetHighWatermark();
        }
    }

    /// <summary>
    /// For example, Add with 3 pending gives true, Add with -2 gives false, and kUpdateTypeAll with
    /// -2 gives true.
    /// </summary>
    private bool IsUpdateType(UpdateType updateType, int instancesToBuild) {
        //use > 0 so that zero values get filtered properly from the update.
        //if instancesToBuild is zero, we should return false regardless of the updateType
        if (instancesToBuild == 0)
            return false;


        if ((updateType & UpdateType.Add) == UpdateType.Add && instancesToBuild > 0) {
            return true;
        }

        if ((updateType & UpdateType.Destroy) == UpdateType.Destroy && instancesToBuild < 0) {
            return true;
        }

        return false;
    }

    public IEnumerator UpdateInstanceCounts(UpdateType updateType, YieldTimer timer, Action<float> progressUpdate = null) {
        List <string> removedPoolUris = new List<string>(_instanceMap.Count);

        int idx = 0;
        var e = _instanceMap.GetEnumerator();
        while (e.MoveNext()) {
            AssetPool pool = e.Current.Value;

            if(IsUpdateType(updateType, pool.instancesToBuild)) {
                // The lambda captures idx, so progress is this pool's slot plus its share: with 4
                // entries, idx 1 and p 0.5 it reports 0.25 + 0.125 = 0.375.
                var routine = pool.UpdateInstanceCount(timer, (float p) => {
                    if (progressUpdate != null)
                        progressUpdate((float)idx / (float)_instanceMap.Count + p / (float)_instanceMap.Count);
                });
                // The pool routine is stepped here and yields only when the timer's budget is
                // spent, so several steps can run in one frame.
                while (routine.MoveNext()) {
                    if (timer.ShouldYield()) {
                        yield return routine.Current;
                        timer.ResumedFromYield();
                    }
                }
            }
            
            // Keys are collected instead of removed because changing a dictionary while
            // enumerating it throws; an alias of an emptied pool is collected too.
            if ((updateType & UpdateType.Destroy) == UpdateType.Destroy && pool.targetInstanceCount == 0) {
                removedPoolUris.Add(e.Current.Key);
            }
            ++idx;

            if (!timer.ShouldYield())
                continue;
            
            yield return new WaitForSeconds(0);
            timer.ResumedFromYield();
        }
        // remove all empty pools
        for (int i = removedPoolUris.Count - 1; i >= 0; --i) {
            AssetPool pool;
            // Alias URIs are absent from _map, so each pool is destroyed once while every matching
            // key leaves _instanceMap.
            if (_map.TryGetValue(removedPoolUris[i], out pool)) {
                Destroy(pool.parentTransform.gameObject);
                pool.Destroy();
                _map.Remove(removedPoolUris[i]);
            }
                
            _instanceMap.Remove(removedPoolUris[i]);
        }
    }

    public bool TryGetAssetPool(string uri, out AssetPool pool) {
        return _instanceMap.TryGetValue(uri, out pool);
    }

    public bool HasAssetPool(string uri) {
        return _instanceMap.ContainsKey(uri);
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown URI, unlike TryGetAssetPool.
    /// </summary>
    public AssetPool GetAssetPool(string uri) {
        return _instanceMap[uri];
    }

    /// <summary>
    /// Covers each pool once, without alias entries.
    /// </summary>
    public Dictionary<string, AssetPool>.Enumerator GetUniquePoolsEnumerator() {
        return _map.GetEnumerator();
    }

    public int GetUniquePoolsCount() {
        return _map.Count;
    }

    public Dictionary<string, AssetPool>.Enumerator GetAssetPoolEnumerator() {
        return _instanceMap.GetEnumerator();
    }

    public void DestroyPools() {
        // Only _map is walked, so pools reachable through aliases are destroyed just once.
        foreach (KeyValuePair<string, AssetPool> kvp in _map) {
            kvp.Value.Destroy();
            Destroy(kvp.Value.parentTransform.gameObject);
        }

        _map.Clear();
        _instanceMap.Clear();
    }
}
