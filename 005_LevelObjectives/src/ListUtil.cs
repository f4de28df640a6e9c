using System.Collections.Generic;

/// <summary>
/// A list helper under the name the obfuscator gave it.
/// </summary>
public static class c
{
	/// <summary>
	/// The first item, or the default when the list is empty.
	/// </summary>
	public static T adr<T>(List<T> list)
	{
		return list.Count > 0 ? list[0] : default(T);
	}
}
