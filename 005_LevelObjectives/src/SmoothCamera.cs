/*
 * Eases a camera toward a dolly point and a look point every LateUpdate. Position moves toward the
 * current dolly plus offset, and rotation turns toward the look target plus offset. Both the turn
 * speed and the field of view follow how far the camera is from the look target between
 * m_MinDistance and m_MaxDistance. Offsets flip along Z in forwards mode and shift vertically
 * while the player is airborne. Start hooks BossTime and RestoreTime to character and quarter-pipe
 * events, which swap the dolly and switch the look offset off and on.
 */
using UnityEngine;

public class SmoothCamera : MonoBehaviour
{

    [SerializeField] [Header("General")]
    private Camera m_Camera;

    [Header("Dolly")]
    [SerializeField] [Tooltip("The transform to which the camera's position will interpolate to.")]
    private Transform m_DollyTarget;
    [Tooltip("The strength/speed at which the position of the camera will move.")]
    [SerializeField]
    private float m_DollyStrength = 3f;
    [Tooltip("The offset from the dolly transform.")]
    [SerializeField]
    private Vector3 m_DollyOffset;

    [SerializeField] [Header("Pan")] [Tooltip("The transform to which the camera's rotation will interpolate to.")]
    private Transform m_LookTarget;
    [Tooltip("The minimum 'focus' the camera has. This is the minimum interpolation strength which is evaluated using the distance.")]
    [SerializeField]
    private float m_MinLookStrength = 1f;
    [Tooltip("The maximum 'focus' the camera has. This is the maximum interpolation strength which is evaluated using the distance.")]
    [SerializeField]
    private float m_MaxLookStrength = 5f;
    [Tooltip("The offset from the look transform. This is flipped with the player's travel direction along the Z axis.")]
    [SerializeField]
    private Vector3 m_LookOffset;
    [Tooltip("The vertical look offset to which the camera looks when the player is jumping/falling.")]
    [SerializeField]
    private float m_VerticalLookOffset = 1f;

    [Header("Zoom")]
    [Tooltip("The minimum FOV the camera interpolates to. This is how far out the camera will zoom based on the distance.")]
    [SerializeField]
    private float m_MinFOV = 30f;
    [Tooltip("The maximum FOV the camera interpolates to. This is how far out the camera will zoom based on the distance.")]
    [SerializeField]
    private float m_MaxFOV = 65f;
    [Tooltip("The strength to which the FOV will interpolate to.")]
    [SerializeField]
    private float m_ZoomStrength = 5f;
    [Tooltip("The minimum distance to which the camera will interpolate all other values to.")]
    [SerializeField]
    private float m_MinDistance = 5f;
    [Tooltip("The maximum distance to which the camera will interpolate all other values to.")]
    [SerializeField]
    private float m_MaxDistance = 10f;

    [Header("Camera Settings")]
    [SerializeField] private Material m_RenderMaterial;

    [SerializeField] private Material m_Skybox;

    [SerializeField] private bool m_RenderLowRes;

    [SerializeField] private int m_CubemapResolution;

    private Coroutine m_RenderCameraRoutine;

    // Cubemaps to store camera renders + material to assign render to
    private Cubemap mCubemap;

    private Transform mTempDolly;
    private Transform mCurrentDolly;
    /// <summary>
    /// Eased pan speed; it starts at 0, so the first frames turn slowly.
    /// </summary>
    private float mPanSpeed;

    private bool mIgnoreOffsets;

    private void Start()
    {
        // Replaces any look target set in the inspector with the parent.
        m_LookTarget = transform.parent;
        mCurrentDolly = m_DollyTarget;

        // Each event binds whichever BossTime overload matches its delegate type.
        SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated += BossTime;
        SingletonMonoBehaviour<QuarterPipeController>.Instance.StartingQuarterPipe += BossTime;
        SingletonMonoBehaviour<QuarterPipeController>.Instance.EndingQuarterPipe += RestoreTime;
    }

    private void LateUpdate()
    {
        Vector3 dollyOffset = m_DollyOffset;
        Vector3 lookOffset = Vector3.zero;

        if (!mIgnoreOffsets)
        {
            lookOffset = m_LookOffset;
        }

        if (SingletonMonoBehaviour<GameController>.Instance.ForwardsMode)
        {
            dollyOffset = new Vector3(dollyOffset.x, dollyOffset.y, -dollyOffset.z);
            // Only the negated Z of the look offset survives; X and Y are zeroed here, though the
            // airborne checks below may set Y again.
            lookOffset = new Vector3(0f, 0f, -lookOffset.z);
        }

        if (SingletonMonoBehaviour<PlayerController>.Instance.Descending)
        {
            // Looks below the target by m_VerticalLookOffset while descending, and above it while
            // airborne otherwise.
            lookOffset = new Vector3(lookOffset.x, -1f * m_VerticalLookOffset, lookOffset.z);
        } else if (!SingletonMonoBehaviour<PlayerController>.Instance.Descending &&
                   !SingletonMonoBehaviour<PlayerController>.Instance.OnGround) {
            lookOffset = new Vector3(lookOffset.x, m_VerticalLookOffset, lookOffset.z);
        }

        if (m_LookTarget == null || mCurrentDolly == null)
            return;

        // InverseLerp clamps to 0..1: with 5 and 10, a distance of 7.5 gives 0.5.
        float distance = Mathf.InverseLerp(m_MinDistance, m_MaxDistance, Vector3.Distance(m_Camera.transform.position, m_LookTarget.position));

        // The target pan speed rises with distance (0.5 gives 3 with the defaults 1 and 5) and is
        // eased at m_ZoomStrength.
        mPanSpeed = Mathf.Lerp(mPanSpeed, Mathf.Lerp(m_MinLookStrength, m_MaxLookStrength, distance), Time.deltaTime * m_ZoomStrength);

        m_Camera.gameObject.transform.position = Vector3.Lerp(transform.position, mCurrentDolly.position + dollyOffset, Time.deltaTime * m_DollyStrength);
        m_Camera.gameObject.transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation((m_LookTarget.position + lookOffset) - transform.position), Time.deltaTime * mPanSpeed);

        // The FOV target shrinks with distance: near gives 65, far gives 30, and 0.5 gives 47.5,
        // eased at m_ZoomStrength.
        m_Camera.fieldOfView = Mathf.Lerp(m_Camera.fieldOfView, Mathf.Lerp(m_MaxFOV, m_MinFOV, distance), Time.deltaTime * m_ZoomStrength);
    }

    private void BossTime()
    {
        mCurrentDolly = mTempDolly;
        // The dolly offset still applies; only the look offset is dropped.
        mIgnoreOffsets = true;
    }

    private void RestoreTime()
    {
        mCurrentDolly = m_DollyTarget;
        mIgnoreOffsets = false;
    }
    
    void BossTime(string x, Transform t)
    {
        m_LookTarget = SingletonMonoBehaviour<CharacterManager>.Instance.HipBoneTransform;
        mTempDolly = SingletonMonoBehaviour<CharacterManager>.Instance.HipBoneTransform;
        // Deactivating the object stops LateUpdate, so the new targets take effect only once it is
        // active again.
        gameObject.SetActive(false);
    }
}
