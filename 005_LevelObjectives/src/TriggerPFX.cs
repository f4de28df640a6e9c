/*
 * Whenever anything enters, plays the configured track particle at the player's horizontal
 * position, lifted to half a unit above this trigger's height.
 */
using UnityEngine;

public class TriggerPFX : MonoBehaviour 
{
	[TrackParticleName]
	public string m_ParticleName;
	
	public void OnTriggerEnter(Collider col)
	{
        Vector3 playerPos = SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelTransform.position;
        playerPos.y = this.transform.position.y + 0.5f;

        SingletonMonoBehaviour<TrackParticleMgr>.Instance.PlayAtPoint(m_ParticleName, playerPos, Quaternion.identity);
	}
}
