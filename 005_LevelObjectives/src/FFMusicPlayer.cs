/*
 * Plays one clip at a time on an AudioSource added in Awake, changing tracks through volume fades:
 * a new clip is queued, the current one fades to zero, and Update then starts the queued clip and
 * fades it up to its own volume. Pausing and Stop fade out as well, ending in Pause or Stop once
 * the volume hits zero. Awake must run before any other member touches the source.
 */
using UnityEngine;
using System.Diagnostics;

public class FFMusicPlayer : MonoBehaviour
{
	[SerializeField]
	[HeaderAttribute("Transition")]
	private						 float m_TransitionDuration;

	private						 AudioSource audioSource;

	private						 float targetVolume;

	private						 bool paused;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private						 AudioPoolClip current;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private						 AudioPoolClip queued;

	public						 AudioPoolClip Current
	{
		get
		{
			return current;
		}
	}

	private						 void SetCurrent(AudioPoolClip value)
	{
		current = value;
	}

	public						 AudioPoolClip Queued
	{
		get
		{
			return queued;
		}
	}

	private						 void SetQueued(AudioPoolClip value)
	{
		queued = value;
	}

	public						 bool IsPlaying
	{
		get
		{
			if (audioSource == null)
			{
				return false;
			}
			return audioSource.isPlaying;
		}
	}

	public						 bool Paused
	{
		get
		{
			return paused;
		}
		set
		{
			if (paused != value) 
			{
				paused = value;
				if (paused) 
				{
					// fade out
					targetVolume = 0f;
				}
				else if (this.Current != null) 
				{
					targetVolume = this.Current.m_Volume;
					
					audioSource.UnPause ();
					if (!audioSource.isPlaying) 
					{
						audioSource.Play();
					}
				}
			}
		}
	}

	public virtual				void Awake()
	{
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.ignoreListenerVolume = true;
	}

	public virtual				void Update()
	{
		if (audioSource.isPlaying)
		{
			if (audioSource.volume != targetVolume)
			{
				float diff = targetVolume - audioSource.volume;

				if (!Mathf.Approximately(diff, 0)) {
					// The step is capped at unscaledDeltaTime / m_TransitionDuration and at the
					// remaining gap. Example: a 0.5 s duration at 0.016 s frames moves 0.032 per
					// frame, about 31 frames from 1 to 0; a duration of 0 gives an infinite step,
					// so Min jumps straight to the target.
					float amount = Mathf.Min (Mathf.Abs (diff), UnityEngine.Time.unscaledDeltaTime / m_TransitionDuration);
					audioSource.volume += amount * Mathf.Sign (diff);
				}
				if (audioSource.volume == targetVolume)
				{
					audioSource.volume = targetVolume;
					if (targetVolume == 0 ) 
					{
						if (Queued != null) 
						{
							_StartQueued();
						} 
						else if (paused)
						{
							audioSource.Pause();
						}
						else 
						{
							audioSource.Stop ();
						}
					}
				}
			}
		} 
		else if (Queued != null && !Paused) 
		{
			_StartQueued();
		}
	}

	public virtual				void Play()
	{
		if (!audioSource.isPlaying) 
		{
			if (this.Current != null || this.Queued != null ) 
			{
				if (this.Queued != null)
				{
					_StartQueued();
				}
				else 
				{
					targetVolume = this.Current.m_Volume;
					
					audioSource.Play();
				}
			}
		}
	}

	public virtual				void Play(AudioPoolClip clip, bool transition = false)
	{
		if ( (clip == null) || (clip.m_Clip == null) )
		{
			return;
		}

		SetQueued (clip);
		paused = false;
		// With nothing audible there is nothing to fade, so the queued clip starts at once;
		// otherwise the current clip fades to zero and Update starts the queued one.
		if (!audioSource.isPlaying || audioSource.volume == 0f)
		{
			transition = true;
		}
		if (Queued != null)
		{
			if (transition)
			{
				_StartQueued ();
			}
			else 
			{
				targetVolume = 0;
			}
			paused = false;
		}
	}

	public virtual				void Pause()
	{
		if (!Paused)
		{
			Paused = true;
		}
	}

	public virtual				void UnPause()
	{
		if (Paused) 
		{
			Paused = false;
		}
	}
	
	public virtual				void Stop(bool immediately = false)
	{
		paused = false;
		if (audioSource.isPlaying && !immediately) 
		{
			targetVolume = 0;
		} 
		else 
		{
			audioSource.Stop();
		}
	}

	protected virtual			void _StartQueued()
	{
		SetCurrent(Queued);
		SetQueued(null);
		
		audioSource.pitch = Current.Pitch;
		audioSource.loop = Current.m_Loop;
		targetVolume = Current.m_Volume;
		
		// Replaying the clip already loaded does not restart it; only pitch, loop and target
		// volume change.
		if (audioSource.clip != Current.m_Clip) 
		{
			audioSource.Stop();
			audioSource.clip = Current.m_Clip;
		}
		
		if (!audioSource.isPlaying)
		{
			// Scheduled 0.01 s ahead on the audio DSP clock; the volume is not reset, so after a
			// fade-out the clip rises from 0.
			audioSource.PlayScheduled( AudioSettings.dspTime + 0.01f );
		}
		
		if (paused) 
		{
			targetVolume = 0f;
			audioSource.Pause();
		}
	}
}
