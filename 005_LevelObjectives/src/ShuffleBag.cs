using System.Collections.Generic;

/// <summary>
/// Draws the items in random order without repeats; once every item has been drawn the bag is
/// refilled.
/// </summary>
public class ShuffleBag<T>
{
	private T[] m_Items;
	private List<T> m_Remaining = new List<T>();

	public ShuffleBag(T[] items)
	{
		m_Items = items;
	}

	public T Next()
	{
		if (m_Remaining.Count == 0)
		{
			m_Remaining.AddRange(m_Items);
		}
		int index = UnityEngine.Random.Range(0, m_Remaining.Count);
		T item = m_Remaining[index];
		m_Remaining.RemoveAt(index);
		return item;
	}
}
