/*
 * Builds one AssetPool per distinct prefab listed in the inspector, each filling instances under
 * its own child root, and hands out tokens from those pools by prefab reference. InitialisePools
 * must run before TakePrefabInstance, because m_Pools is created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : MonoBehaviour
{
	[SerializeField]
	private PrefabPool.PrefabEntry[] m_PrefabEntries;

	private Dictionary<GameObject, PrefabPool.PoolEntry> m_Pools;

	[SerializeField]
	private bool m_DebugAutoGrowPools;

	public PrefabPool()
	{
	}

	[ContextMenu("Initialise pools")]
	public void InitialisePools()
	{
		this.m_Pools = new Dictionary<GameObject, PrefabPool.PoolEntry>();
		for (int i = 0; i < this.m_PrefabEntries.Length; i++)
		{
			PrefabPool.PrefabEntry prefabEntry = this.m_PrefabEntries[i];
			// Duplicate prefabs are logged and skipped, so the first entry's poolInstances is the
			// one used.
			if (!this.m_Pools.ContainsKey(prefabEntry.Prefab))
			{
				PrefabPool.PoolEntry poolEntry = new PrefabPool.PoolEntry();
				poolEntry.Prefab = prefabEntry.Prefab;
				poolEntry.RootTransform = new GameObject(poolEntry.Prefab.name).transform;
				poolEntry.RootTransform.parent = base.transform;
				// Auto-grow is on only in the editor, even when the flag is set.
				poolEntry.Pool = new AssetPool(poolEntry.Prefab, prefabEntry.poolInstances, poolEntry.RootTransform, this.m_DebugAutoGrowPools && Application.isEditor);
				// Fills the pool right away instead of across frames.
				poolEntry.Pool.UpdateInstanceCountImmediately();
				this.m_Pools.Add(poolEntry.Prefab, poolEntry);
			}
			else
			{
				Debug.LogError("ERROR: PrefabEntries contains multiple GameObjects with the same prefab reference which is not supported");
			}
		}
	}

	/// <summary>
	/// Returns null when the prefab has no pool or its pool has nothing to hand out.
	/// </summary>
	public AssetToken TakePrefabInstance(GameObject prefab)
	{
		PrefabPool.PoolEntry poolEntry;
		AssetToken result;
		if (this.m_Pools.TryGetValue(prefab, out poolEntry))
		{
			if (poolEntry.Pool.TryTake(out result))
			{
				return result;
			}
		}
		return null;
	}

	[Serializable]
	public class PoolEntry
	{
		public GameObject Prefab;

		public Transform RootTransform;

		public AssetPool Pool;
	}

	[Serializable]
	public class PrefabEntry
	{
		public GameObject Prefab;

		public int poolInstances;
	}
}
