/*
 * Sets a particle system's emission rate from an amount and plays it. Amounts above the minimum
 * are compressed through a curve into the range between the minimum and the maximum.
 */
using UnityEngine;

public class FiniteParticleGenerator : MonoBehaviour {
	
	[Tooltip("The Particle System that will be triggered")]
	[SerializeField] private ParticleSystem m_PSystem;
	
	[SerializeField, Tooltip("The number of particles that get displayed as the real amount gets higher")]
	private AnimationCurve m_PNumberFalloff;
	
	[SerializeField, Tooltip("The number of particles is reduced by a factor of this value")]
	private int m_PNumberDivider;
	
	[SerializeField, Tooltip("The Max number of particles")]
	private int m_PNumberMax;
	
	[SerializeField, Tooltip("The Min number of particles, Also used as threshold for the Falloff")]
	private int m_PNumberMin;
	
	/// <summary>
	/// Triggers the Particle System
	/// </summary>
	public void GenParticles(int p_amount)
	{
		float falloff = 0;
		if(p_amount > m_PNumberMin)
		{
			// The division is integer division, so the curve is sampled at whole steps, and a
			// divider of 0 throws. For example, with min 10, max 50, divider 100 and amount 200,
			// the curve is sampled at 2; a value of 0.5 there gives 0.5 * 40 + 10 = 30.
			falloff = m_PNumberFalloff.Evaluate(p_amount / m_PNumberDivider);
			p_amount = (int)(falloff * (m_PNumberMax - m_PNumberMin));
			p_amount += m_PNumberMin;
		}
		
		if(m_PSystem == null)
			return;
		ParticleSystem.EmissionModule em = m_PSystem.emission;
		// Amounts at or below the minimum are used unchanged as the rate.
		em.rate = new ParticleSystem.MinMaxCurve(p_amount, p_amount);
		
		
		if(m_PSystem != null)
			m_PSystem.Play();
		
	}
	
	/// <summary>
	/// Forces the Particle System to stop generating particles
	/// </summary>
	public void EndParticles()
	{
		if(m_PSystem != null)
			m_PSystem.Stop();
	}
}
