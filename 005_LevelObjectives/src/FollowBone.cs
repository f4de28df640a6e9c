/*
 * Each late update, copies the world position and rotation of a named bone onto this object. The
 * bone is found in OnEnable through Transform.Find under the parent of the player's rig root, and
 * disabling drops the reference.
 */
using UnityEngine;

public class FollowBone : MonoBehaviour
{
    public string m_BoneName = string.Empty;

    Transform m_TransformCache;
    Transform m_SourceTransform;

    private void LateUpdate()
    {
        // Copying happens only while both transforms are set.
        if (m_TransformCache != null && m_SourceTransform != null)
        {
            m_TransformCache.position = m_SourceTransform.position;
            m_TransformCache.rotation = m_SourceTransform.rotation;
        }
    }

    private void OnEnable()
    {
        m_TransformCache = transform;
        m_SourceTransform = PlayerController.Instance.m_MiderelRigTransformRoot.parent.Find(m_BoneName);
    }

    private void OnDisable()
    {
        m_SourceTransform = null;
    }
}
