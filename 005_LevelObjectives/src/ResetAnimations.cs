using UnityEngine;

/// <summary>
/// Puts the animations under this object back to their first frame, so a panel shown again starts
/// from its rest pose.
/// </summary>
public class ResetAnimations : MonoBehaviour
{
	public void DoReset()
	{
		Animation[] animations = GetComponentsInChildren<Animation>(true);
		for (int i = 0; i < animations.Length; i++)
		{
			// Rewind and Sample apply the first frame; Stop then leaves it there.
			animations[i].Rewind();
			animations[i].Sample();
			animations[i].Stop();
		}

		Animator[] animators = GetComponentsInChildren<Animator>(true);
		for (int i = 0; i < animators.Length; i++)
		{
			animators[i].Rebind();
		}
	}
}
