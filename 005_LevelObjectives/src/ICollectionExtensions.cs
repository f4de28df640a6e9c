using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Weighted random index selection. rand is expected in 0..1, and entries with zero or negative
/// weight are never picked.
/// </summary>
public static class ICollectionExtensions
{
    /// <summary>
	/// Generic method, selects items from a list with probability p(index), returns an index
	/// </summary>
    public static int RandomWeightedSelect(this ICollection c, float rand, Func<int, float> func)
	{
		int index;
		float[] values = new float[c.Count];
		float sum = 0;
		for (index = 0; index < c.Count; index++)
		{
			sum += values[index] = func(index);
		}
		float acc = 0;
		for (index = 0; index < c.Count; index++)
		{
			acc += values[index];
			// Weights 1, 3 and rand 0.5 give 2 < 4, so index 1 is picked. Returns -1 for an empty
			// list or when rand is 1 or more.
			if (values[index] > 0 && sum * rand < acc)
			{
				break;
			}
		}
		return index >= c.Count ? -1 : index;
	}
    
	/// <summary>
	/// Generic method, selects items from a list with probability p(index), returns an index
	/// </summary>
	public static int RandomWeightedSelect<T>(this List<T> c, float rand, Func<T, float> func)
	{
		int index;
		float[] values = new float[c.Count];
		float sum = 0;
		for (index = 0; index < c.Count; index++)
		{
			sum += values[index] = func(c[index]);
		}
		float acc = 0;
		for (index = 0; index < c.Count; index++)
		{
			acc += values[index];
			if (values[index] > 0 && sum * rand < acc)
			{
				break;
			}
		}
		return index >= c.Count ? -1 : index;
	}

	/// <summary>
	/// Generic method, selects items from a list with probability p(index), returns an index
	/// </summary>
	public static int RandomWeightedSelect<T>(this T[] array, float rand, Func<T, float> func)
	{
		int index;
		float[] values = new float[array.Length];
		float sum = 0;
		for (index = 0; index < array.Length; index++)
		{
			sum += values[index] = func(array[index]);
		}
		float acc = 0;
		for (index = 0; index < array.Length; index++)
		{
			acc += values[index];
			if (values[index] > 0 && sum * rand < acc)
			{
				break;
			}
		}
		return index >= array.Length ? -1 : index;
	}
}
