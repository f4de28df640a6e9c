/*
 * Caches the particle system on the same object in Awake and stops it once the renderer is no
 * longer seen by any camera.
 */
using UnityEngine;

public class EndParticles : MonoBehaviour
{
	private ParticleSystem m_Particles;

	private void Awake()
	{
		m_Particles = GetComponent<ParticleSystem>();
	}

	private void OnBecameInvisible()
	{
		if (m_Particles != null)
		{
			m_Particles.Stop();
		}
	}
}
