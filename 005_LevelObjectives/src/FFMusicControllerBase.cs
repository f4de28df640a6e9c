/*
 * Adds named tracks and an on/off switch to FFMusicPlayer: Play(id) looks the track up by ID, but
 * while music is off it only remembers the id, and each MusicOn assignment reruns
 * _OnMusicEnabledChanged, which plays the remembered id with a transition, resumes the last track,
 * or fades out.
 */
using UnityEngine;
using System;

public class FFMusicControllerBase : FFMusicPlayer
{
	[HeaderAttribute("Music Tracks")]
	[SerializeField]
	private						Music[] m_Music;

	private						bool musicOn;

	private						string pendingMusicId;

	public						bool MusicOn
	{
		get
		{
			return musicOn;
		}
		set
		{
			musicOn = value;
			_OnMusicEnabledChanged(musicOn);
		}
	}

	public virtual				void Play(string id, bool transition = false)
	{
		if (!MusicOn)
		{
			pendingMusicId = id;
			return;
		}

		Music audioClip = _GetMusic(id);
		if (audioClip != null) 
		{
			base.Play(audioClip.Audio, transition);
		}
		else 
		{
			Debug.LogWarning("can not find music = " + id);
		}
	}

	protected virtual			void _OnMusicEnabledChanged(bool value)
	{
		// While paused, switching music on is ignored; switching it off always goes through Stop.
		if (!Paused || !value)
		{
			if (value)
			{
				if (string.IsNullOrEmpty(pendingMusicId))
				{
					Play();
				}
				else
				{
					Play(pendingMusicId, true);
				}
			}
			else
			{
				Stop();
			}
		}
	}

	protected virtual			Music _GetMusic(string id)
	{
		for (int i=0; i < m_Music.Length; ++i) 
		{
			if (m_Music[i].ID.Equals(id)) 
			{
				return m_Music[i];
			}
		}
		return null;
	}

	protected override			void _StartQueued()
	{
		// Cleared once a clip actually starts, so a later switch-on resumes instead of replaying
		// an old request.
		pendingMusicId = null;
		base._StartQueued();
	}
}
