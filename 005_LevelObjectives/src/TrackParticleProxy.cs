/*
 * Plays one named pooled effect from TrackParticleMgr at this object's position and rotation,
 * either left in the world or parented to this transform. Validation checks that the name is
 * configured.
 */
using System.Linq;
using UnityEngine;

public class TrackParticleProxy : MonoBehaviour, ValidationUtility.IValidatable
{
    [SerializeField]
    [TrackParticleName]
    private string m_TrackParticleName;
    [SerializeField]
    private bool m_AttachToTransform;

    Transform m_Transform;

    void Awake () => m_Transform = transform;

    public void Play ()
    {
        if (m_AttachToTransform)
        {
            TrackParticleMgr.Instance.PlayOnTransform(m_TrackParticleName, m_Transform, m_Transform.position, m_Transform.rotation);
        }
        else
        {
            TrackParticleMgr.Instance.PlayAtPoint(m_TrackParticleName, m_Transform.position, m_Transform.rotation);
        }
    }

    public void RunValidation()
    {
        // Names are read from the manager held by the static service provider, not from
        // TrackParticleMgr.Instance.
        if (!StaticTrackServiceProvider.Get().trackParticleMgr.GetParticleNames().Contains(m_TrackParticleName))
        {
            throw new ValidationException("Track particle config , " + this.m_TrackParticleName + ", does not exist. This needs to be added to the Track Particle Mgr", gameObject);
        }
    }
}
