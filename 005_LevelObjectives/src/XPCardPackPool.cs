/*
 * Serializable pairing of a card set with a minimum XP level, exposed read-only.
 */
using UnityEngine;


[System.Serializable]
public class XPCardPackPool
{
	[SerializeField]
	private int m_MinimumXPLevel;
	[SerializeField]
	private CardSet m_CardPool;
	
	public int MinimumXPLevel {
		get {
			return m_MinimumXPLevel;
		}
	}
	public CardSet CardPool {
		get {
			return m_CardPool;
		}
	}
}
