/*
 * Singleton registry of FFAudioPool assets, keyed by asset name. Awake builds each registered
 * pool's lookup dictionary. Play and GetClip resolve a pool by name, then a sound within it, and
 * Play hands the result to the clip's PlayClip. Because of ExecuteInEditMode, Awake also runs in
 * the editor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FFPooledAudio
{
	[ExecuteInEditMode]
	public class FFAudioPoolManager : SingletonMonoBehaviour<FFAudioPoolManager>
	{
		[SerializeField]
		List<FFAudioPool>	m_AudioPools;

		#region Unity Event Handling
		public override void Awake()
		{
			base.Awake ();

			// Pools set in the inspector get their lookup here; pools added later get it in
			// AddPool.
			if ( m_AudioPools != null )
			{
				for ( int index = 0; index < m_AudioPools.Count; ++index )
				{
					m_AudioPools[index].OptimizeLookup();
				}
			}
		}
		
		void Update()
		{		
		}
		#endregion

		#region Public API
		public AudioSource Play ( string poolName, string sound, AudioSource source = null )
		{
			// The caller's source comes back unchanged when either name is empty, the pool is
			// missing or the sound is missing; the last two also log an error.
			AudioSource	audio	= source;
			if ( !string.IsNullOrEmpty ( poolName ) && !string.IsNullOrEmpty ( sound ) )
			{
				FFAudioPool	pool	= GetPool ( poolName );
				if ( pool == null )
				{
					Debug.LogError ( $"Failed to find AudioPool: { poolName }" );
				}
				else
				{
					AudioPoolRandomClip	newClip	= pool[sound];
					if ( newClip == null )
					{
						Debug.LogError ( $"Trying to play \"{ sound }\" from the pool \"{ poolName }\", but we are unable to locate one by that name" );
					}
					else
					{
						audio	= newClip.PlayClip ( source );
					}
				}
			}

			return audio;
		}

		public FFAudioPool GetPool ( string poolName )
		{
			if ( string.IsNullOrEmpty ( poolName ) )
			{
				return null;
			}

			// Linear search by asset name; the first match wins.
			for ( int index = 0; index < m_AudioPools.Count; ++index )
			{
				if ( m_AudioPools[index].name.Equals ( poolName ) )
				{
					return m_AudioPools[index];
				}
			}
			return null;
		}

		public AudioPoolRandomClip GetClip ( string poolName, string sound )
		{
			if ( string.IsNullOrEmpty ( poolName ) || string.IsNullOrEmpty( sound ) )
			{
				return null;
			}

			FFAudioPool	pool	= GetPool ( poolName );
			if ( pool != null )
			{
				return pool[sound];
			}
			return null;
		}

		public bool IsPoolRegistered ( string poolName )
		{
			return GetPool ( poolName ) != null;
		}

		public bool IsPoolRegistered ( FFAudioPool pool )
		{
			if ( pool == null )
			{
				return false;
			}

			for ( int index = 0; index < m_AudioPools.Count; ++index )
			{
				if ( m_AudioPools[index] == pool )
				{
					return true;
				}
			}
			return false;
		}

		public void AddPool ( FFAudioPool pool )
		{
			if ( pool == null )
			{
				return;
			}
			// Asset name acts as a unique key: adding a second asset named "UI" removes the
			// registered "UI" pool before the new one is appended.
			FFAudioPool	toRemove	= GetPool ( pool.name );
			if ( toRemove != null )
			{
				m_AudioPools.Remove ( toRemove );
			}
			m_AudioPools.Add ( pool );
			pool.OptimizeLookup();
		}

		public void RemovePool ( FFAudioPool pool )
		{
			if ( pool == null )
			{
				return;
			}
			// Removal goes by name, so any registered pool with the same name as this one is
			// removed.
			RemovePool ( pool.name );
		}

		public void RemovePool ( string poolName )
		{
			FFAudioPool toRemove = GetPool(poolName);
			if (toRemove != null)
			{
				m_AudioPools.Remove(toRemove);
			}
		}
		#endregion
	}
}
