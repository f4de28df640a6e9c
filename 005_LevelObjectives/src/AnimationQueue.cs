using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;


public class AnimationQueue
{
	/// <summary>
	/// Animation component that is to be used for the controller
	/// </summary>
	public Animation m_Animation;
	/// <summary>
	/// Debug output for the animation queue
	/// </summary>
	public bool DebugOutput;

	/// <summary>
	/// Animation queue of animations, ignores the crossfade animations that are marked as they are prekeyed in the 
	/// AnimationManager and will be on the clipbag of the AnimationComponent.  If wrapmode is looping it assumes
	/// and reset the manager unless you set an animation of PlayType.CrossFadeQueue
	/// </summary>
	private List<AnimationQueueItem> animQueue = new List<AnimationQueueItem>();
	
	/// <summary>
	/// Used for debugging for the animation queue items.
	/// </summary>
	public string[] QueuedAnimNames
	{
		get {
			return animQueue.Select( item => item.animItem.m_Name ).ToArray<string>();
		}
	}

	private void ToDebug(string message)
	{
		MoonBug.Log("[" + Time.frameCount + "] AutoRunQueue: " + message,Application.isEditor);
	}
	
	/// <summary>
	/// Primary method that handles the queueing of animations
	/// </summary>
	/// <param name="mAnimItem">Animation item that we are adding to the queue</param>
	/// <param name="mType">How we are queuing the animation - PLAY always clears queue first, CROSSFADE starts the animation and then fades out any currently playing, QUEUE and CROSSFADEQUEUE adds the animation to the pipeline, once items is done it removes itself from tbe queue</param>
	public void AddItemToQueue(AnimationManager.AnimationItem mAnimItem, AnimationManager.ePLayType mType)
	{
		if(DebugOutput)
			ToDebug("Playing: " + mAnimItem.m_Name + " type " + mType);

		// A duplicate name is only logged. The new item is still added.
		if( animQueue.FirstOrDefault( queued => queued.animItem.m_Name.Equals( mAnimItem.m_Name ) ) != null )
		{
			Debug.LogError( "Playing Anim That Hasn't Faded Out Yet! " + mAnimItem.m_Name + " Number in list: " + animQueue.Count );
		}

		// With nothing playing or queued there is nothing to fade or wait on, so any request
		// becomes an immediate Play.
		if( m_Animation.isPlaying == false || animQueue.Count == 0 )
		{
			mType = AnimationManager.ePLayType.Play;
		}

		AnimationQueueItem item = new AnimationQueueItem();
		item.animItem = mAnimItem;
		// This throws if the clip was never added to the Animation component, for example when
		// PreLoadAnimation has not run.
		item.timeRemaining = m_Animation[mAnimItem.m_Name].clip.length;
		item.crossfade = false;
		
		switch(mType)
		{
			case AnimationManager.ePLayType.Play:
			{
				//Clear the queue
				ClearAnimQueue(0);
				item.state = AnimationQueueItem.QueueItemState.Active;
				SetClipPlaying(mAnimItem, false, 0);
				break;
			}
			case AnimationManager.ePLayType.CrossFade:
			{
				SetClipPlaying(mAnimItem, true, mAnimItem.m_BlendTime);
				// A null source makes every current item fade out, and removes pending queued
				// items.
				FadeToNext(null, null, mAnimItem.m_BlendTime, item, m_Animation[mAnimItem.m_Name]);
				break;
			}
			case AnimationManager.ePLayType.Queue:
			{
				item.state = AnimationQueueItem.QueueItemState.Queued;
				break;
			}
			case AnimationManager.ePLayType.CrossFadeQueue:
			{
				item.crossfade = true;
				item.state = AnimationQueueItem.QueueItemState.Queued;
				break;
			}
			default:
				break;
		}

		animQueue.Add(item);
	}

	/// <summary>
	/// Stops any animation that's currently in the queue list.
	/// </summary>
	public void StopAllAnimations()
	{
		if(DebugOutput)
			ToDebug("Stopping Animations");
		
		ClearAnimQueue(0);
	}

	/// <summary>
	/// Stops a specific animation that you send.  Used for when you want to clear a queued animation without clearing the whole queue
	/// </summary>
	/// <param name="animName"></param>
	public void StopAnimation(string animName)
	{
		if(DebugOutput)
			ToDebug("Stopping Animation: " + animName);
				
		m_Animation[animName].enabled = false;
		
		animQueue.RemoveAll(item => item.animItem.m_Name.Equals(animName));
	}

	private void FadeOutCurrentlyPlaying(float minFadeTime)
	{
		//Go through each animation that is in the queue to search for whether we are currently fading in crossfade animations
		//we should set the current animation to fade out since it will be replaced with the crossfade animation
		//
		//we also clear out any currently fading out animations so they don't get stuck on the same weight tweening
		for (int i = animQueue.Count - 1; i >= 0; i--)
		{
			switch(animQueue[i].state)
			{
				case AnimationQueueItem.QueueItemState.Queued:
				{
					if(DebugOutput)
						ToDebug("-Removing animation " + animQueue[i].animItem.m_Name + " was queued, now it's in crossfade.");
				
					animQueue.RemoveAt(i);
					// Queued items are dropped without being set to FadingOut.
					continue;
				}
				case AnimationQueueItem.QueueItemState.Active:
				case AnimationQueueItem.QueueItemState.FadingIn:
				{
					AnimationState state = m_Animation[ animQueue[i].animItem.m_Name ];
					float timeLeft = state.speed < 0 ? state.time : state.length - state.time;
					animQueue[i].weightBeforeFadeOut = state.weight;

					// A non-looping clip never fades for longer than it has left to run. Looping
					// clips use the full time.
					animQueue[i].blendDuration = state.wrapMode != WrapMode.Loop && timeLeft >= 0 ? Mathf.Min( minFadeTime, timeLeft ) : minFadeTime;
					animQueue[i].timeBlending = 0;
					break;
				}
				default:
					break;
			}

			animQueue[i].state = AnimationQueueItem.QueueItemState.FadingOut;
		}
	}
	
	/// <summary>
	/// Helper function to execute any changes to an AnimationItem in the queue
	/// </summary>
	/// <param name="minFadeTime"></param>
	private void SetClipPlaying(AnimationManager.AnimationItem mClip, bool mAdditive, float minFadeTime)
	{
		//Setup the animation component settings for the AnimationItem
		m_Animation[mClip.m_Name].wrapMode = mClip.m_Loop;		
		// A negative speed plays backward, so playback starts from the end of the clip.
		if( mClip.m_Speed < 0 )
		{
			m_Animation[ mClip.m_Name ].time = m_Animation[ mClip.m_Name ].length;
		}
		else
		{
			m_Animation[ mClip.m_Name ].time = 0;
		}
		m_Animation[mClip.m_Name].speed = mClip.m_Speed;
		m_Animation[mClip.m_Name].layer = 0; //Make sure that we are on the basic layer of animation playback
		
		//The way we crossfade currently is to set the weight of the new animation as it playing in and to fade out the current animations with a separate queue item
		if( m_Animation.isPlaying == false )
		{
			mAdditive = false;
		}
		if( mAdditive )
		{
			m_Animation[mClip.m_Name].weight = 0;  //Set the weight to 0 for transitional animations and we blend in.
			m_Animation[mClip.m_Name].enabled = true; //Make sure the animation is not disabled
		}
		else
		{
			// A non-additive start stops every clip on the component, including ones the queue is
			// not tracking.
			m_Animation.Stop();
			m_Animation[mClip.m_Name].weight = 1;
			m_Animation[mClip.m_Name].enabled = true;
		}
	}

	/// <summary>
	/// Clears out the animation queue from a specific index
	/// </summary>
	/// <param name="index"></param>
	public void ClearAnimQueue(int index)
	{
		//Loop through the animations in the queue and remove them after we fade them out - hard coded but that will work in 90% of cases.
		StringBuilder sb = DebugOutput ? new StringBuilder("Total Queued Items: " + animQueue.Count) : null;

		for (int i = animQueue.Count - 1; i >= index; i--)
		{
			if(sb != null)
			{
				sb.AppendLine("\t[" + i + "] " + animQueue[i].animItem.m_Name + " removed");
			}

			m_Animation[animQueue[i].animItem.m_Name].enabled = false;
			animQueue.RemoveAt(i);
		}

		if(sb != null)
		{
			ToDebug(sb.ToString());
		}
	}

	/// <summary>
	/// Core Update Loop for processed animation processing and transitions
	/// </summary>
	public void UpdateQueue()
	{
		AnimationState firstItemAnim;
		// The first item that is active or fading in counts as the one playing. Queued items start
		// only after it.
		AnimationQueueItem firstItem = animQueue.FirstOrDefault(item => (item.state == AnimationQueueItem.QueueItemState.Active || item.state == AnimationQueueItem.QueueItemState.FadingIn));
		if(firstItem != null)
		{
			firstItemAnim = m_Animation[firstItem.animItem.m_Name];
			float timeLeft = firstItemAnim.speed < 0 ? firstItemAnim.time : firstItemAnim.length - firstItemAnim.time;
			
			AnimationQueueItem queueItem = animQueue.FirstOrDefault(item => (item.state == AnimationQueueItem.QueueItemState.Queued));
			if(queueItem != null)
			{
				AnimationState secondItemAnim = m_Animation[queueItem.animItem.m_Name];
				// A crossfading item starts blending once the time left on the current clip drops
				// to its blend time. Other items wait until that clip ends or is disabled.
				if(queueItem.crossfade && queueItem.animItem.m_BlendTime > 0)
				{
					if(timeLeft <= queueItem.animItem.m_BlendTime)
					{
						FadeToNext(firstItem, firstItemAnim, timeLeft, queueItem, secondItemAnim);
					}
				}
				else if(timeLeft <= 0 || firstItemAnim.enabled == false)
				{
					if(DebugOutput)
						MoonBug.Log("-Removing animation " + firstItem.animItem.m_Name + " crossfade finished.", Application.isEditor);
					
					queueItem.state = AnimationQueueItem.QueueItemState.Active;
					
					animQueue.Remove( firstItem );
					secondItemAnim.weight = 1;
					secondItemAnim.enabled = true;
					firstItemAnim.enabled = false;
				}
			}
		}
		else
		{
			// When nothing is active, the next queued item starts at full weight without waiting.
			if(animQueue.FirstOrDefault(item => (item.state == AnimationQueueItem.QueueItemState.FadingIn)) == null)
			{

				AnimationQueueItem queuedItem = animQueue.FirstOrDefault(item => (item.state == AnimationQueueItem.QueueItemState.Queued));
				if(queuedItem != null)
				{
					AnimationState secondItemAnim = m_Animation[queuedItem.animItem.m_Name];
					queuedItem.state = AnimationQueueItem.QueueItemState.Active;
					secondItemAnim.weight = 1;
					secondItemAnim.enabled = true;
				}
			}
		}
		
		// The loop runs in reverse so that items can be removed during the loop.
		for (int i = animQueue.Count - 1; i >= 0; i--)
		{
			AnimationQueueItem animItem = animQueue[i];
			AnimationState state = m_Animation[animItem.animItem.m_Name];
			
			
			if(animItem.state == AnimationQueueItem.QueueItemState.FadingIn)
			{
				animItem.timeBlending += Time.deltaTime;
				// If blendDuration is 0, the ratio is infinite or NaN.
				state.weight = Mathf.Lerp(0, 1, animItem.timeBlending / animItem.blendDuration);
				if( state.weight >= 1 )
				{
					animItem.state = AnimationQueueItem.QueueItemState.Active;
					animItem.timeBlending = 0;
					state.weight = 1;
				}
			}
			else if(animItem.state == AnimationQueueItem.QueueItemState.FadingOut)
			{
				animItem.timeBlending += Time.deltaTime;
				state.weight = Mathf.Lerp( animItem.weightBeforeFadeOut, 0, animItem.timeBlending / animItem.blendDuration );
				if(state.weight <= 0)
				{
					if(DebugOutput)
						ToDebug("-Removing animation " + state.name + " finished fading out");
					
					state.enabled = false;
					animQueue.Remove(animItem);
				}
			}
		}
	}
	
	/// <summary>
	/// Fade animation processing from 1 state to another
	/// </summary>
	/// <param name="fromQueueItem"></param>
	/// <param name="fromQueueState"></param>
	/// <param name="time"></param>
	/// <param name="toQueueItem"></param>
	/// <param name="toQueueState"></param>
	private void FadeToNext( AnimationQueueItem fromQueueItem, AnimationState fromQueueState, float time, AnimationQueueItem toQueueItem, AnimationState toQueueState )
	{
		if(fromQueueItem != null)
		{

			fromQueueItem.weightBeforeFadeOut = fromQueueState.weight;
			fromQueueItem.state = AnimationQueueItem.QueueItemState.FadingOut;
			fromQueueItem.timeBlending = 0;
			fromQueueItem.blendDuration = Mathf.Min(time < 0 ? toQueueItem.animItem.m_BlendTime : time, toQueueItem.animItem.m_BlendTime);
		}
		else
		{
			FadeOutCurrentlyPlaying(toQueueItem.animItem.m_BlendTime);
		}

		// A second entry with the same name is dropped so that only one item drives that clip's
		// weight.
		AnimationQueueItem match = animQueue.FirstOrDefault(item => item != toQueueItem && item.animItem.m_Name.Equals(toQueueItem.animItem.m_Name));
		if(match != null)
		{
			animQueue.Remove(match);
		}
		
		//Set queue state to fadingin
		toQueueItem.state = AnimationQueueItem.QueueItemState.FadingIn;
		toQueueItem.timeBlending = 0;
		toQueueItem.crossfade = true;
		toQueueItem.blendDuration = Mathf.Min(time < 0 ? toQueueItem.animItem.m_BlendTime : time, toQueueItem.animItem.m_BlendTime);
		
		//Make sure that the animation we are crossfading to is at 0 weight so we don't double the animations and clear
		//out the queue that is playing the previous animation -- If match is zero then we are playing the first
		//animation and we trust that the weight has been handled already
		toQueueState.weight = match == null ? 0 : toQueueState.weight;
		toQueueState.enabled = true;
	}
}
