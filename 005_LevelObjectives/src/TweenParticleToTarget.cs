/*
 * Each LateUpdate, after the particle system has simulated, reads its live particles, moves each
 * one toward an offset shaped by m_Curve over the particle's lifetime, and writes them back.
 */
using UnityEngine;

public class TweenParticleToTarget : MonoBehaviour
{
    public GameObject m_TweenTarget;
    private ParticleSystem _particleSystem;
    private ParticleSystem.Particle[] _particles;
    public float m_Power;

    private GameObject m_RootObject;
    public AnimationCurve m_Curve;

    void SetParticle()
    {
        CheckInit();

        int numParticles = _particleSystem.GetParticles(_particles);

        float rate;
        Vector3 v0 = m_TweenTarget.transform.position - transform.position;
        float inversedLifetime;

        for (int i = 0; i < numParticles; i++)
        {
            // Normalized age, 0 at birth and 1 at death; with a curve value of 0.4 and m_Power 50,
            // rate becomes 20 and the particle moves 20 percent of the way to v0 this frame.
            inversedLifetime = (1f - _particles[i].remainingLifetime / _particles[i].startLifetime);
            rate = m_Curve.Evaluate(inversedLifetime);
            rate *= m_Power;
            _particles[i].position = Vector3.Lerp(_particles[i].position, v0, rate / 100);
        }
        _particleSystem.SetParticles(_particles, numParticles);
    }

    void CheckInit()
    {
        if(_particleSystem == null) 
        {
            _particleSystem = transform.GetComponent<ParticleSystem>();
        }
        // The buffer is regrown when maxParticles rises, so GetParticles can return every live
        // particle.
        if(_particles == null || _particles.Length < _particleSystem.maxParticles)
        {
            _particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
        }
    }

    void Awake()
    {
        m_RootObject = UIRoot.list[0].gameObject;
    }

    void LateUpdate()
    {
        SetParticle();
    }
}
