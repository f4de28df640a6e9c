using UnityEngine;

/// <summary>
/// Follows a dolly target and looks at a look target each frame, blending position, rotation and
/// FOV by how far the camera is from the look target.
/// </summary>
public class CameraBehaviourSmoothCamera : CameraBehaviour
{
    [Tooltip("The transform to which the camera's position will interpolate to.")]
    [Header("Dolly")]
    [SerializeField]
    Transform m_DollyTarget;

    /// <summary>
    /// The strength/speed at which the position of the camera will move.
    /// </summary>
    [Tooltip("The strength/speed at which the position of the camera will move.")]
    [SerializeField]
    Vector3 m_DollyStrength = new Vector3(3, 3, 3);

    /// <summary>
    /// The offset from the dolly transform.
    /// </summary>
    [Tooltip("The offset from the dolly transform.")]
    [SerializeField]
    Vector3 m_DollyOffset;

    /// <summary>
    /// Sometimes we don't want the camera to follow the player at all. This is ticked by default, but disabled for things like bailing where the player falls into the sea.
    /// </summary>
    [Tooltip("Sometimes we don't want the camera to follow the player at all. This is ticked by default, but disabled for things like bailing where the player falls into the sea.")]
    [SerializeField]
    bool m_StayWithTarget = true;

    /// <summary>
    /// Sometimes the camera will need to detach from the floor, such as quarter pipes. Tick this if this is the case.
    /// </summary>
    [Tooltip("Sometimes the camera will need to detach from the floor, such as quarter pipes. Tick this if this is the case.")]
    [SerializeField]
    bool m_DollyFollowPlayer;

    /// <summary>
    /// The minimum 'focus' the camera has. This is the minimum interpolation strength which is evaluated using the distance.
    /// </summary>
    [Tooltip("The minimum 'focus' the camera has. This is the minimum interpolation strength which is evaluated using the distance.")]
    [SerializeField]
    float m_MinLookStrength = 1f;

    /// <summary>
    /// The maximum 'focus' the camera has. This is the maximum interpolation strength which is evaluated using the distance.
    /// </summary>
    [Tooltip("The maximum 'focus' the camera has. This is the maximum interpolation strength which is evaluated using the distance.")]
    [SerializeField]
    float m_MaxLookStrength = 5f;

    /// <summary>
    /// The transform to which the camera's rotation will interpolate to.
    /// </summary>
    [Tooltip("The transform to which the camera's rotation will interpolate to.")]
    [Header("Pan")]
    [SerializeField]
    Transform m_LookTarget;

    /// <summary>
    /// The offset from the look transform. This is flipped with the player's travel direction along the Z axis.
    /// </summary>
    [Tooltip("The offset from the look transform. This is flipped with the player's travel direction along the Z axis.")]
    [SerializeField]
    Vector3 m_LookOffset;

    /// <summary>
    /// Sometimes when the player is falling we want to look below them to see where they are going. Tick this if that is necessary.
    /// </summary>
    [Tooltip("Sometimes when the player is falling we want to look below them to see where they are going. Tick this if that is necessary.")]
    [SerializeField]
    bool m_PredictPlayerFalling;

    /// <summary>
    /// The strength at which the camera will look below the player.
    /// </summary>
    [Tooltip("The strength at which the camera will look below the player.")]
    [Range(0, 100)]
    [SerializeField]
    float m_PredictStrength = 1f;

    /// <summary>
    /// Sometimes we don't want to look below the player, especially if we're not moving that much. This is the minimum.
    /// </summary>
    [Tooltip("Sometimes we don't want to look below the player, especially if we're not moving that much. This is the minimum.")]
    [SerializeField]
    float m_MinimumPredictionTolerance = 0.1f;

    /// <summary>
    /// The minimum FOV the camera interpolates to. This is how far out the camera will zoom based on the distance.
    /// </summary>
    [Tooltip("The minimum FOV the camera interpolates to. This is how far out the camera will zoom based on the distance.")]
    [SerializeField]
    [Header("Zoom")]
    float m_MinFOV = 30f;

    /// <summary>
    /// The maximum FOV the camera interpolates to. This is how far out the camera will zoom based on the distance.
    /// </summary>
    [Tooltip("The maximum FOV the camera interpolates to. This is how far out the camera will zoom based on the distance.")]
    [SerializeField]
    float m_MaxFOV = 65f;

    /// <summary>
    /// The strength to which the FOV will interpolate to.
    /// </summary>
    [Tooltip("The strength to which the FOV will interpolate to.")]
    [SerializeField]
    float m_ZoomStrength = 5.0f;

    /// <summary>
    /// The minimum distance to which the camera will interpolate all other values to.
    /// </summary>
    [Tooltip("The minimum distance to which the camera will interpolate all other values to.")]
    [SerializeField]
    float m_MinDistance = 5f;

    /// <summary>
    /// The maximum distance to which the camera will interpolate all other values to.
    /// </summary>
    [Tooltip("The maximum distance to which the camera will interpolate all other values to.")]
    [SerializeField]
    float m_MaxDistance = 10f;

    /// <summary>
    /// Assigned nowhere in this class; stays null.
    /// </summary>
    Coroutine m_ReattachPlayerRoutine = null;

    /// <summary>
    /// The "corrected" look target.
    /// </summary>
    Transform m_CorrectedLookTarget = null;

    /// <summary>
    /// The "corrected" dolly target.
    /// </summary>
    Transform m_CorrectedDollyTarget = null;

    /// <summary>
    /// How quickly the camera can pan with the player. This is so we can transition between targets nicely.
    /// </summary>
    float m_DynamicLookStrength = 0f;

    /// <summary>
    /// Internal use only; used for tracking the falling offset below the player when they're wiping out.
    /// </summary>
    float m_FallingOffset = 0f;

    /// <summary>
    /// Internal use only; when set, the look offset is not applied.
    /// </summary>
    bool m_IsInFreeFlow = false;

    void Start()
    {
        // The look target starts as the parent transform and is replaced by the hip bone once a
        // character is created.
        m_LookTarget = this.transform.parent;
        // The dolly target is copied so that following the player can redirect it without losing
        // the serialized target.
        m_CorrectedDollyTarget = m_DollyTarget;
        SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated += OnCharacterCreated;
    }

    /// <summary>
    /// The transform is set from the stored results first, so the Lerp and Slerp steps below start
    /// from last frame's output rather than the main camera.
    /// </summary>
    public override void InternalUpdate()
    {
        base.InternalUpdate();
        this.transform.position = position;
        this.transform.rotation = rotation;

        // Ensure that we have valid targets first.
        if (m_LookTarget == null || m_CorrectedDollyTarget == null)
        {
            // Without both targets the stored position, rotation and FOV keep their previous
            // values.
            return;
        }

        // Distance is pretty useful so calculate it once here.
        var t = Mathf.InverseLerp(m_MinDistance, m_MaxDistance, Vector3.Distance(position, m_LookTarget.position));

        // The dolly runs before the look step, but both read this.transform, so the look step aims
        // from last frame's position, not the new one.
        ExecuteDollyInterpolationLogic(t);
        ExecuteLookInterpolationLogic(t);
        ExecuteZoomInterpolationLogic(t);
        DoShake(false);
    }

    /// <summary>
    /// While another behaviour is active, this one mirrors the main camera, so switching back to it
    /// blends from where the camera actually is instead of jumping.
    /// </summary>
    void Update()
    {
        if (SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour != this && SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour != null)
        {
            position = SingletonMonoBehaviour<CameraController>.Instance.mainCamera.transform.position;
            rotation = SingletonMonoBehaviour<CameraController>.Instance.mainCamera.transform.rotation;
            fieldOfView = SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.fieldOfView;
        }
    }

    /// <summary>
    /// Interpolates the camera position with the maximum distance.
    /// </summary>
    /// <param name="t">Interpolation time</param>
    void ExecuteDollyInterpolationLogic(float t)
    {
        // Until a character is created the corrected look target is null, so the camera does not
        // move at all.
        var offset = m_DollyOffset;

        if (m_CorrectedLookTarget == null)
        {
            return;
        }

        if (m_DollyFollowPlayer)
        {
            m_CorrectedDollyTarget = m_CorrectedLookTarget;
        }

        // In forwards mode the Z offset is mirrored so the camera stays on the same side relative
        // to the travel direction; an offset of (0, 2, -5) becomes (0, 2, 5).
        if (GameController.Instance.ForwardsMode)
        {
            offset = new Vector3(offset.x, offset.y, -offset.z);
        }

        // Each axis has its own speed; with strength 3 at 60 fps the camera covers 5% of the
        // remaining gap per frame on that axis.
        float x = Mathf.Lerp(this.transform.position.x, m_CorrectedDollyTarget.position.x + offset.x, Time.deltaTime * m_DollyStrength.x);
        float y = Mathf.Lerp(this.transform.position.y, m_CorrectedDollyTarget.position.y + offset.y, Time.deltaTime * m_DollyStrength.y);
        float z = Mathf.Lerp(this.transform.position.z, m_CorrectedDollyTarget.position.z + offset.z, Time.deltaTime * m_DollyStrength.z);

        position = new Vector3(x, y, z);

        // This check uses last frame's transform position; beyond the maximum distance the camera
        // snaps straight to the target plus offset instead of lagging further behind.
        if (m_StayWithTarget && Vector3.Distance(this.transform.position, m_CorrectedDollyTarget.position) > m_MaxDistance)
        {
            position = m_CorrectedDollyTarget.position + offset;
        }
    }

    /// <summary>
    /// Interpolates the camera rotation with the maximum distance.
    /// </summary>
    /// <param name="t">Interpolation time</param>
    void ExecuteLookInterpolationLogic(float t)
    {
        if (m_LookTarget == null)
        {
            return;
        }

        var predictionOffset = Vector3.zero;

        if (!m_IsInFreeFlow)
        {
            predictionOffset = m_LookOffset;
        }

        // Predict the player falling
        if (m_PredictPlayerFalling && m_CorrectedLookTarget != null)
        {
            // The difference is the drop in height since the previous frame, because the falling
            // offset holds last frame's target Y.
            float difference = m_CorrectedLookTarget.position.y - m_FallingOffset;

            if (difference < 0 && Mathf.Abs(difference) > m_MinimumPredictionTolerance)
            {
                // The look point is pushed down in proportion to the square of the drop; a drop of
                // 0.5 with strength 1 gives 0.5 * 1.5 = 0.75 below.
                var offset = difference * (m_PredictStrength * (1 + Mathf.Abs(difference)));
                predictionOffset = new Vector3(predictionOffset.x, predictionOffset.y + offset, predictionOffset.z);
            }

            // Stored every frame, even when no prediction was applied, so the next difference
            // stays a one-frame delta.
            m_FallingOffset = m_CorrectedLookTarget.position.y;
        }

        if (GameController.Instance.ForwardsMode)
        {
            predictionOffset = new Vector3(predictionOffset.x, predictionOffset.y, -predictionOffset.z);
        }

        // Farther targets get a faster pan; the pan strength itself eases toward that value at the
        // zoom rate, so changing targets does not snap the rotation.
        m_DynamicLookStrength = Mathf.Lerp(m_DynamicLookStrength, Mathf.Lerp(m_MinLookStrength, m_MaxLookStrength, t), Time.deltaTime * m_ZoomStrength);
        rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation((m_LookTarget.position + predictionOffset) - this.transform.position), Time.deltaTime * m_DynamicLookStrength);
    }

    /// <summary>
    /// Interpolates the camera FOV with the maximum distance.
    /// </summary>
    /// <param name="t">Interpolation time</param>
    void ExecuteZoomInterpolationLogic(float t)
    {
        // FOV runs from max when near to min when far: with 65/30 and t = 0.5 the target is 47.5.
        fieldOfView = Mathf.Lerp(fieldOfView, Mathf.Lerp(m_MaxFOV, m_MinFOV, t), Time.deltaTime * m_ZoomStrength);
    }

    /// <summary>
    /// Both look targets move to the new character's hip bone, replacing the parent transform set
    /// in Start.
    /// </summary>
    void OnCharacterCreated(string strCharacterName, Transform transform)
    {
        m_LookTarget = SingletonMonoBehaviour<CharacterManager>.Instance.HipBoneTransform;
        m_CorrectedLookTarget = SingletonMonoBehaviour<CharacterManager>.Instance.HipBoneTransform;
    }

    public override void BeginUse()
    {
        base.BeginUse();
    }
}
