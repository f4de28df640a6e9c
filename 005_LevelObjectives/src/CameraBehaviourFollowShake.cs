/*
 * Follow mode that adds random jitter for shakeDuration seconds after BeginUse. The jitter is at
 * full strength for the first fraction of that time and then fades linearly to zero. After that
 * the mode hands over to returnBehaviour once the controller is not in a transition.
 */
using UnityEngine;

public class CameraBehaviourFollowShake : CameraBehaviourFollow
{
	public Vector3 shakeIntensity;

	public float shakeDuration;

	[Range(0f, 0.9f)]
	public float shakeFullIntensityFraction;

	private float currentTime;

	public override void InternalUpdate()
	{
		base.InternalUpdate();
		if (!inUse)
		{
			return;
		}
		if (currentTime < shakeDuration)
		{
			// A zero time scale freezes both the timer and the jitter.
			if (Time.timeScale > 0f)
			{
				float fullIntensityTime = shakeDuration * shakeFullIntensityFraction;
				// With duration 2 and fraction 0.5, jitter is full until 1 s and half strength at
				// 1.5 s.
				float intensityScale = ((!(currentTime < fullIntensityTime)) ? (1f - (currentTime - fullIntensityTime) / (shakeDuration - fullIntensityTime)) : 1f);
				Vector3 jitter = new Vector3(Random.Range(-shakeIntensity.x, shakeIntensity.x), Random.Range(-shakeIntensity.y, shakeIntensity.y), Random.Range(-shakeIntensity.z, shakeIntensity.z));
				position += jitter * intensityScale;
				currentTime += Time.deltaTime;
			}
		}
		else if (returnBehaviour != null && !controller.InTransition)
		{
			ApplyReturnBehaviour();
		}
	}

	public override void BeginUse()
	{
		base.BeginUse();
		currentTime = 0f;
	}
}
