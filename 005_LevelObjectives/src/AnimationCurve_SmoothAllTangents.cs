using UnityEngine;

public static class AnimationCurve_SmoothAllTangents
{
	/// <summary>
	/// Smooths the tangents of every key of the curve.
	/// </summary>
	public static void SmoothAllTangents(this AnimationCurve curve)
	{
		for (int i = 0; i < curve.length; i++)
		{
			curve.SmoothTangents(i, 0f);
		}
	}
}
