using UnityEngine;

/// <summary>
/// Something holding instances taken from a PrefabPool, asked whether it uses any of the prefabs.
/// </summary>
public interface IPrefabPoolUsageQuery
{
	bool UsingPooledPrefabs(GameObject[] toTest);
}
