/*
 * Steps the child particle systems, found once in Awake, by unscaled time multiplied by speed, so
 * they play while game time is paused.
 */
using UnityEngine;

public class UnscaledTimeParticles : MonoBehaviour
{
	public float speed = 1f;

	private ParticleSystem[] particles;

	private void Awake()
	{
		particles = GetComponentsInChildren<ParticleSystem>(true);
	}

	private void Update()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].Simulate(Time.unscaledDeltaTime * speed, true, false);
		}
	}
}
