/*
 * Pulls the attached particle system's live particles toward this object's position on each
 * LateUpdate, once a start delay has passed. Velocities are zeroed, and positions are lerped by a
 * curve evaluated on a scaled elapsed time. Setup sizes the particle buffer and caches the
 * simulation space, so it needs the particle system reference that Awake assigns first.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour
{
	public float m_Delay = 1.0f;
	public AnimationCurve m_Curve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	public float m_Speed = 1.0f;
	
	private ParticleSystem m_ParticleSystem;
	private Transform m_Transform;
	private ParticleSystem.Particle[] m_Particles;
	private bool m_UsingWorldSpace;
	private int m_ParticleCount;
	private float m_ElapsedTime;
	private float m_Duration = 1.0f;
	private Vector3 m_DestPosWS = Vector3.zero;
	
	
	void Awake()
	{
		m_ParticleSystem = GetComponent<ParticleSystem>();
		m_Transform = transform;
		Setup();
	}
	
	void LateUpdate()
	{
		
		// Time.time counts from game start, so the delay is measured from startup and not from
		// when this component was enabled.
		if (Time.time < m_Delay) return;
		
		// Elapsed time grows at a tenth of m_Speed per second. At speed 1, the default curve's
		// last key at 1 is reached after 10 seconds.
		m_ElapsedTime += Time.deltaTime * m_Speed * 0.1f;
		
		if (m_ParticleSystem != null)
		{
			m_ParticleCount = m_ParticleSystem.GetParticles(m_Particles);
			m_DestPosWS = m_Transform.position;
			
			if (!m_UsingWorldSpace)
			{
				// In local space only the system's position is subtracted, which makes the target
				// an offset from the system's origin.
				m_DestPosWS -= m_ParticleSystem.transform.position;
			}
			
			for (int i = 0; i < m_ParticleCount; i++)
			{
				m_Particles[i].velocity = Vector3.zero;			// clear gravity
				// The lerp starts from the particle's current position each frame, so even small
				// curve values compound over frames. At a value of 1, particles land exactly on
				// the target.
				m_Particles[i].position = Vector3.Lerp(m_Particles[i].position, m_DestPosWS, m_Curve.Evaluate(m_ElapsedTime));
			}
			
			m_ParticleSystem.SetParticles(m_Particles, m_ParticleCount);
		}
	}
	
	public void Setup()
	{
		if (m_ParticleSystem != null)
		{
			m_Particles = new ParticleSystem.Particle[m_ParticleSystem.maxParticles];
			m_UsingWorldSpace = (m_ParticleSystem.simulationSpace == ParticleSystemSimulationSpace.World);
		}
	}
}
