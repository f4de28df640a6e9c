using System.Collections.Generic;

/// <summary>
/// A list helper.
/// </summary>
public static class ListUtil
{
	/// <summary>
	/// The first item, or the default when the list is empty.
	/// </summary>
	public static T FirstOrDefault<T>(List<T> list)
	{
		return list.Count > 0 ? list[0] : default(T);
	}
}
