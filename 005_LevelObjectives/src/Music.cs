/*
 * Serializable pairing of a music ID with its AudioPoolClip; both are exposed read-only.
 */
using UnityEngine;

[System.Serializable]
public class Music
{
	[SerializeField]
	private string m_MusicID = null;
	[SerializeField]
	private AudioPoolClip m_Audio = null;

	public string ID
	{
		get { return m_MusicID; }
	}

	public AudioPoolClip Audio
	{
		get { return m_Audio; }
	}
}
