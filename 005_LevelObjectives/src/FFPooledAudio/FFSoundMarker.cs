/*
 * Serializable pair of pool and sound names that resolves and plays its clip through the
 * FFAudioPoolManager singleton.
 */
using System;
using UnityEngine;

namespace FFPooledAudio
{
	[Serializable]
	public class FFSoundMarker
	{
		[SerializeField]
		private string m_Pool;

		[SerializeField]
		private string m_Sound;
		
		#region Constructor
		public FFSoundMarker() {}
		
		public FFSoundMarker( string pool, string sound )
		{
			SetSound( pool, sound );
		}
		#endregion
		
		#region Properties
		public string Pool
		{
			get { return m_Pool; }
		}

		public string Sound
		{
			get { return m_Sound; }
		}
		#endregion
		
		#region Public API
		public void SetSound ( string pool, string sound )
		{
			m_Pool	= pool;
			m_Sound	= sound;
		}

		public AudioPoolRandomClip GetClip()
		{
			// Returns null when no manager instance exists.
			if ( SingletonMonoBehaviour<FFAudioPoolManager>.Instance != null )
			{
				return SingletonMonoBehaviour<FFAudioPoolManager>.Instance.GetClip ( Pool, Sound );
			}
			return null;
		}

		public AudioSource Play ( AudioSource source = null )
		{
			// With an empty name or no manager instance, nothing plays and the given source is
			// returned as is.
			if ( !string.IsNullOrEmpty ( m_Pool ) && !string.IsNullOrEmpty ( m_Sound ) )
			{
				if ( SingletonMonoBehaviour<FFAudioPoolManager>.Instance != null )
				{
					return SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play ( Pool, Sound, source );
				}				
			}
			return source;
		}
		#endregion
	}
}
