using System.Collections.Generic;

/// <summary>
/// In-place shuffle drawn from the engine's random numbers, so a seeded run repeats.
/// </summary>
public static class Random_Shuffle
{
	public static void Shuffle<T>(IList<T> list)
	{
		// Fisher-Yates: each place from the end takes an item from the places not yet fixed.
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
