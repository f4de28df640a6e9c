/*
 * Keeps one AssetPool per asset type, each with its own child GameObject under this group, named
 * after the template. UpdateInstanceCounts fills the pools one after another, stepping each pool's
 * coroutine by hand and yielding to the caller only when the shared YieldTimer says so.
 * DestroyPools tears down both the pools and their child objects, then empties the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolGroup : MonoBehaviour
{
    private Dictionary<Type, AssetPool> m_assetPools = new Dictionary<Type, AssetPool>();

    /// <summary>
    /// Allocates memory for and adds a new AssetPool to this ObjectPoolGroup.
    /// </summary>
    public AssetPool AddAssetPool( Type assetType, UnityEngine.Object assetTemplate, int targetInstanceCount )
    {
        Transform poolTransform = new GameObject(assetTemplate.name).transform;
        poolTransform.parent = this.transform;

        AssetPool pool = new AssetPool(assetTemplate, targetInstanceCount, poolTransform, false);
        // Dictionary.Add throws if this type already has a pool, after the child object has been
        // created.
        m_assetPools.Add( assetType, pool );
        return pool;
    }

    /// <summary>
    /// Pools are filled one after another. Progress is finished pools plus the current pool's
    /// fraction, over the pool count, so it runs from 0 to 1.
    /// </summary>
    public IEnumerator UpdateInstanceCounts( YieldTimer yieldTimer, Action<float> progressCallback = null)
    {
        int finishedAssetPools = 0;

        Dictionary<Type, AssetPool>.Enumerator assetPoolEnumerator = m_assetPools.GetEnumerator();
        while (assetPoolEnumerator.MoveNext())
        {
            AssetPool pool = assetPoolEnumerator.Current.Value;
            // The lambda reads finishedAssetPools when it runs, so progress follows the pool being
            // filled: with 4 pools, 2 done and the current one at 0.5, it reports (2 + 0.5) / 4 =
            // 0.625.
            var coroutine = pool.UpdateInstanceCount(yieldTimer, (float progress) => {
                if (progressCallback != null)
                {
                    progressCallback( (finishedAssetPools + progress) / m_assetPools.Count );
                }
            });

            // Many pool steps can run in one frame; the pool's yielded value is only passed up
            // when the timer asks for a pause, and the timer is then told the caller resumed.
            while (coroutine.MoveNext())
            {
                if(yieldTimer.ShouldYield())
                {
                    yield return coroutine.Current;
                    yieldTimer.ResumedFromYield();
                }
            }

            finishedAssetPools++;
        }
    }

    public void ResetHighWatermarkUsage()
    {
        var assetPoolEnumerator = m_assetPools.GetEnumerator();
        while (assetPoolEnumerator.MoveNext())
        {
            assetPoolEnumerator.Current.Value.ResetHighWatermark();
        }
    }

    public Dictionary<Type, AssetPool>.Enumerator GetAssetPoolEnumerator()
    {
        // Dictionary enumerator; adding or removing pools while it is in use invalidates it.
        return m_assetPools.GetEnumerator();
    }

    public bool TryGetAssetPool( Type assetType, out AssetPool assetPool )
    {
        return m_assetPools.TryGetValue( assetType, out assetPool );
    }

    public bool HasAssetPool( Type assetType )
    {
        return m_assetPools.ContainsKey( assetType );
    }

    public bool TryGetValue( Type key, out AssetPool assetPool )
    {
        return m_assetPools.TryGetValue( key, out assetPool );
    }

    public void DestroyPools()
    {
        var enumerator = m_assetPools.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var pair = enumerator.Current;
            pair.Value.Destroy();
            UnityEngine.Object.Destroy( enumerator.Current.Value.parentTransform.gameObject );
        }
        m_assetPools.Clear();
    }

    public void ResetAllTargetInstances()
    {
        var enumerator = m_assetPools.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.Value.targetInstanceCount = 0;
        }
    }
}
