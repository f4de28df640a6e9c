/*
 * On trigger entry, crossfades target into triggerAnim over fadeLength seconds and queues
 * defaultAnim after it, unless triggerAnim is already playing.
 */
using UnityEngine;

public class AnimationTrigger : MonoBehaviour
{
	public Animation target;
	public string triggerAnim;
	public string defaultAnim;
	public float fadeLength = 1;
	
	void OnTriggerEnter( Collider other )
	{
		if( target.IsPlaying(triggerAnim) == false )
		{
			target.CrossFade(triggerAnim, fadeLength);
			target.PlayQueued(defaultAnim);
		}
	}
}
