/*
 * Each time it is enabled, activates exactly one of two objects to match the game's current
 * forwards mode.
 */
using UnityEngine;

public class WorldParticleRotationFix : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Forwards;
	[SerializeField]
	private GameObject m_Reverse;

	private void OnEnable()
	{
		m_Forwards.SetActive (SingletonMonoBehaviour<GameController>.Instance.ForwardsMode);
		m_Reverse.SetActive (!SingletonMonoBehaviour<GameController>.Instance.ForwardsMode);

	}
}
