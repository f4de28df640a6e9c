/*
 * Each LateUpdate, estimates the target transform's velocity (its own transform when unset) as
 * position change over frame time, storing the vector and its magnitude; the first reading
 * measures from the origin.
 */
using BrivaRo.Attributes;
using UnityEngine;

public class TransformVelocityWatcher : MonoBehaviour
{
    [SerializeField] private Transform m_Target;
    [SerializeField] [ReadOnly] private Vector3 m_ComponentVelocity;
    [SerializeField] [ReadOnly] private float m_MagnitudeVelocity;

    private Vector3 m_OldPosition;

    private void LateUpdate()
    {
        if (m_Target == null)
            m_Target = transform;

        var curPos = m_Target.position;
        m_ComponentVelocity = (curPos - m_OldPosition) * (1.0f / Time.deltaTime);
        m_MagnitudeVelocity = m_ComponentVelocity.magnitude;
        m_OldPosition = curPos;
    }
}
