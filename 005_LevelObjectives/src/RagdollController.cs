using UnityEngine;

/// <summary>
/// The character's ragdoll: the rigidbodies (and their colliders) under this object. While the
/// ragdoll is off they are kinematic and their velocities are worked out from how the animated
/// bones move; turning it on hands those velocities to the bodies. Turning it off puts the bones
/// back where they were when the character was created.
/// </summary>
public class RagdollController : MonoBehaviour
{
    private Rigidbody[] m_Bones;
    private Collider[] m_BoneColliders;
    private Vector3[] m_BoneVelocities;
    private Vector3[] m_LastPositions;
    private Vector3[] m_InitialLocalPositions;
    private Quaternion[] m_InitialLocalRotations;
    private bool m_RagdollActive;

    public bool RagdollActive
    {
        get { return m_RagdollActive; }
    }

    void Start()
    {
        // A created character may bring different rigidbodies, so the bone tables are rebuilt on
        // each CharacterCreated event.
        SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated += OnCharacterCreated;
        FindBones();
    }

    void OnDestroy()
    {
        // During shutdown the manager may already be destroyed, so the handler is removed only
        // while it exists.
        if ( SingletonMonoBehaviour<CharacterManager>.Instance != null )
        {
            SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated -= OnCharacterCreated;
        }
    }

    void OnCharacterCreated( string characterName, Transform targetModel )
    {
        FindBones();
    }

    void FindBones()
    {
        // Includes inactive children and any rigidbody on this object itself.
        m_Bones = GetComponentsInChildren<Rigidbody>( true );
        m_BoneColliders = new Collider[m_Bones.Length];
        m_BoneVelocities = new Vector3[m_Bones.Length];
        m_LastPositions = new Vector3[m_Bones.Length];
        m_InitialLocalPositions = new Vector3[m_Bones.Length];
        m_InitialLocalRotations = new Quaternion[m_Bones.Length];

        for ( int i = 0; i < m_Bones.Length; i++ )
        {
            Transform bone = m_Bones[i].transform;
            m_BoneColliders[i] = m_Bones[i].GetComponent<Collider>();
            // The pose captured here is the one that turning the ragdoll off restores. A later
            // FindBones recaptures it from the current pose.
            m_LastPositions[i] = bone.position;
            m_InitialLocalPositions[i] = bone.localPosition;
            m_InitialLocalRotations[i] = bone.localRotation;
        }

        // Newly found bones take on the current state, so a rebuild while the ragdoll is on keeps
        // them simulated.
        SetBonesActive( m_RagdollActive );
    }

    void LateUpdate()
    {
        // Velocities are only tracked while the bones are animated. Once the ragdoll is on,
        // physics owns the motion.
        if ( !m_RagdollActive )
        {
            RecalculateVelocity();
        }
    }

    public void EnableRagdoll( bool enable )
    {
        if ( m_Bones == null )
        {
            FindBones();
        }

        m_RagdollActive = enable;
        SetBonesActive( enable );

        if ( enable )
        {
            for ( int i = 0; i < m_Bones.Length; i++ )
            {
                // Hands over the last measured motion, so the ragdoll carries on moving instead of
                // starting from rest.
                m_Bones[i].velocity = m_BoneVelocities[i];
            }
        }
        else
        {
            for ( int i = 0; i < m_Bones.Length; i++ )
            {
                m_Bones[i].transform.localPosition = m_InitialLocalPositions[i];
                m_Bones[i].transform.localRotation = m_InitialLocalRotations[i];
                m_BoneVelocities[i] = Vector3.zero;
                // Last positions are reset after snapping back, so the next measurement does not
                // read the snap as a jump in velocity.
                m_LastPositions[i] = m_Bones[i].transform.position;
            }
        }
    }

    void SetBonesActive( bool active )
    {
        for ( int i = 0; i < m_Bones.Length; i++ )
        {
            m_Bones[i].isKinematic = !active;
            m_Bones[i].detectCollisions = active;

            if ( m_BoneColliders[i] != null )
            {
                m_BoneColliders[i].enabled = active;
            }
        }
    }

    /// <summary>
    /// Each bone's velocity from its movement since the last call.
    /// </summary>
    public void RecalculateVelocity()
    {
        // deltaTime is zero while paused; skipping avoids a division by zero.
        if ( m_Bones == null || Time.deltaTime <= 0f )
        {
            return;
        }

        for ( int i = 0; i < m_Bones.Length; i++ )
        {
            Vector3 position = m_Bones[i].transform.position;
            m_BoneVelocities[i] = ( position - m_LastPositions[i] ) / Time.deltaTime;
            m_LastPositions[i] = position;
        }
    }

    public Vector3 GetAverageVelocity()
    {
        if ( m_Bones == null || m_Bones.Length == 0 )
        {
            return Vector3.zero;
        }

        Vector3 total = Vector3.zero;
        for ( int i = 0; i < m_BoneVelocities.Length; i++ )
        {
            total += m_BoneVelocities[i];
        }

        // A plain mean over the bones, not weighted by mass.
        return total / m_BoneVelocities.Length;
    }

    /// <summary>
    /// Gives every bone this velocity.
    /// </summary>
    public void ApplyVelocity( Vector3 velocity )
    {
        if ( m_Bones == null )
        {
            return;
        }

        for ( int i = 0; i < m_Bones.Length; i++ )
        {
            // While the ragdoll is off, the next LateUpdate measures velocities again and replaces
            // this value.
            m_BoneVelocities[i] = velocity;

            if ( m_RagdollActive )
            {
                m_Bones[i].velocity = velocity;
            }
        }
    }

    public void SetBoneVelocity( string boneName, Vector3 velocity )
    {
        int index = FindBone( boneName );
        if ( index < 0 )
        {
            return;
        }

        // As with ApplyVelocity, while the ragdoll is off this stored value only lasts until the
        // next LateUpdate.
        m_BoneVelocities[index] = velocity;

        if ( m_RagdollActive )
        {
            m_Bones[index].velocity = velocity;
        }
    }

    public Rigidbody GetRagdollBone( string boneName )
    {
        int index = FindBone( boneName );
        return index < 0 ? null : m_Bones[index];
    }

    int FindBone( string boneName )
    {
        if ( m_Bones != null )
        {
            for ( int i = 0; i < m_Bones.Length; i++ )
            {
                // The first bone with a matching name wins; destroyed bones are skipped.
                if ( m_Bones[i] != null && m_Bones[i].name == boneName )
                {
                    return i;
                }
            }
        }

        return -1;
    }
}
