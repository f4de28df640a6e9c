using UnityEngine;

public static class ColorExtensions
{
	/// <summary>
	/// The same colour with its alpha replaced.
	/// </summary>
	public static Color WithAlpha(this Color colour, float alpha)
	{
		colour.a = alpha;
		return colour;
	}
}
