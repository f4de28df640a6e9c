/*
 * Holds a named list of AudioPoolRandomClip entries as an asset. The serialized list is the source
 * of truth. The name dictionary exists only after OptimizeLookup builds it; until then the indexer
 * falls back to a linear scan of the list. AddClip writes to the list and, if the dictionary
 * already exists, to the dictionary too, so both stay in step.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FFPooledAudio
{
	[CreateAssetMenu ( menuName = "FFAudioPool" )]
	public class FFAudioPool : ScriptableObject
	{
		/// <summary>
		/// Serializable name-to-clip pair; both values are read-only after construction.
		/// </summary>
		[System.Serializable]
		public class PoolEntry
		{
			[SerializeField]
			string	m_SoundName;

			[SerializeField]
			AudioPoolRandomClip	m_Audio;

			public PoolEntry () {}
			
			#region Constructor
			public PoolEntry ( string entryName, AudioPoolRandomClip newClip )
			{
				m_SoundName	= entryName;
				m_Audio		= newClip;
			}
			#endregion
			
			#region Properties
			public string Name
			{
				get { return m_SoundName; }
			}
			
			public AudioPoolRandomClip Audio
			{
				get { return m_Audio; }
			}
			#endregion
		}

		[SerializeField]
		List<PoolEntry> m_Sounds;

		/// <summary>
		/// Not serialized, so it is null after every load until OptimizeLookup runs.
		/// </summary>
		Dictionary<string, PoolEntry>	m_SoundLookup;

		public AudioPoolRandomClip this [ string sound ]
		{
			get
			{
				// Once the dictionary exists, it alone answers; a name missing from it returns
				// null without scanning the list.
				if ( m_SoundLookup != null )
				{
					if ( m_SoundLookup.ContainsKey ( sound ) )
					{
						return m_SoundLookup [ sound ].Audio;
					}
				}
				else if ( m_Sounds != null )
				{
					for ( int index = 0; index < m_Sounds.Count; ++index )
					{
						if ( m_Sounds [ index ].Name.Equals ( sound ) )
						{
							return m_Sounds [ index ].Audio;
						}
					}
				}
				return null;
			}
		}

		#region Public API
		public bool ContainsSound ( string sound )
		{
			// A name mapped to a null clip counts as absent.
			return this [ sound ] != null;
		}

		public bool ContainsSound ( AudioPoolRandomClip clip )
		{
			for ( int index = 0; index < m_Sounds.Count; ++index )
			{
				if ( m_Sounds [ index ].Audio == clip )
				{
					return true;
				}
			}
			return false;
		}

		public string[] GetSoundNames()
		{
			string[]	names	= new string[ m_Sounds.Count ];
			for ( int index = 0; index < m_Sounds.Count; ++index )
			{
				names[index] = m_Sounds[index].Name;
			}
			return names;
		}

		public void AddClip ( string name, AudioPoolRandomClip clip )
		{
			if ( m_Sounds == null )
			{
				m_Sounds	= new List<PoolEntry>();
			}

			// Drops the existing entry with this name so the list ends with the new entry instead
			// of a duplicate.
			if ( ContainsSound ( name ) )
			{
				for ( int index = 0; index < m_Sounds.Count; ++index )
				{
					if ( m_Sounds[index].Name.Equals ( name ) )
					{
						m_Sounds.RemoveAt(index);
					}
				}
			}

			PoolEntry	entry	= new PoolEntry ( name, clip );
			m_Sounds.Add ( entry );

			// Updates the dictionary only if it was already built; otherwise the next
			// OptimizeLookup picks the new entry up from the list.
			if ( m_SoundLookup != null )
			{
				if ( m_SoundLookup.ContainsKey ( name ) )
				{
					m_SoundLookup[name]		= entry;
				}
				else
				{
					m_SoundLookup.Add ( name, entry );
				}
			}
		}

		public void OptimizeLookup()
		{
			// Builds the dictionary once; later changes reach it only through AddClip.
			if ( m_SoundLookup == null )
			{
				m_SoundLookup	= new Dictionary<string, PoolEntry>();
				for ( int index = 0; index < m_Sounds.Count; ++index )
				{
					if ( m_SoundLookup.ContainsKey ( m_Sounds[index].Name ) )
					{
						// The first entry with a given name is kept and later duplicates are only
						// logged; name here is the asset's own name.
						Debug.LogError ( $"Pool \"{ name }\" has more than one sound with the name \"{ m_Sounds[index].Name }\"" );
					}
					else
					{
						m_SoundLookup.Add ( m_Sounds[index].Name, m_Sounds[index] );
					}
				}
			}
		}
		#endregion
	}
}
