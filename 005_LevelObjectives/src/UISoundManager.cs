using System;
using UnityEngine;

/// <summary>
/// The UI's sounds by name, played through the audio pool.
/// </summary>
public class UISoundManager : SingletonMonoBehaviour<UISoundManager>
{
	[Serializable]
	public class UISound
	{
		public string m_Name;
		public AudioPoolClip m_Clip;
	}

	[SerializeField]
	UISound[] m_Sounds;

	/// <summary>
	/// The sound of that name, or null when there is none.
	/// </summary>
	public AudioPoolClip GetSound(string soundName)
	{
		if (m_Sounds != null)
		{
			for (int i = 0; i < m_Sounds.Length; i++)
			{
				if (m_Sounds[i] != null && m_Sounds[i].m_Name == soundName)
				{
					return m_Sounds[i].m_Clip;
				}
			}
		}
		return null;
	}
}
