using UnityEngine;

/// <summary>
/// AnimationCurve extension.
/// </summary>
public static class AnimationCurve_MirrorY
{
	/// <summary>
	/// A copy of the curve reflected across its time axis: every value and tangent changes sign, so
	/// an offset to one side becomes the same offset to the other.
	/// </summary>
	public static AnimationCurve MirrorY( this AnimationCurve curve )
	{
		Keyframe[] keys = curve.keys;
		for (int i = 0; i < keys.Length; i++)
		{
			keys[i].value = -keys[i].value;
			keys[i].inTangent = -keys[i].inTangent;
			keys[i].outTangent = -keys[i].outTangent;
		}

		AnimationCurve mirrored = new AnimationCurve( keys );
		mirrored.preWrapMode = curve.preWrapMode;
		mirrored.postWrapMode = curve.postWrapMode;
		return mirrored;
	}
}
