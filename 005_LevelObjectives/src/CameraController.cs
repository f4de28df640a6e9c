using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Owns the named camera behaviours, picks the active one, blends between old and new, and drives
/// the curved-world bend from them.
/// </summary>
public class CameraController : SingletonMonoBehaviour<CameraController>
{
    [System.Serializable]
    public class TransitionData
    {
        public CameraBehaviour[] Source;
        public CameraBehaviour[] Destination;
        public float Time;
    }

    [SerializeField]
    string m_CurrentBehaviourVariant = string.Empty;
    public Transform focusTransform;
    public string defaultBehaviour;

    public Camera mainCamera;
    public Transform mainCameraTransform;
    [System.Obsolete("Replaced by mainCameraSkyPlane")]
    public SkyQuad mainCameraSkyQuad;

    public GameObject mainCameraSkyGradient;

    [SerializeField]
    CameraBehaviour m_CurrentBehaviour;


    private float m_AspectScale;

    [SerializeField]
    GameObject m_MainCamera;

    [SerializeField]
    GameObject m_SmoothCamera;

    [SerializeField]
    AnimationCurve m_TransitionCurve;
    float time = 0.0f;
    CameraBehaviour lastBehaviour;
 

    float m_lastTransitionTime = 1.0f;

    float m_currentTransitionTime = 1.0f;

    Dictionary<string, CameraBehaviour> m_ChildBehaviours;

    [SerializeField]
    TransitionData[] m_TransitionData;

    /// <summary>
    /// Gets whether the camera is in transition between behaviours
    /// </summary>
    public bool InTransition
    {
        get; private set;
    }
    /// <summary>
    /// Gets the Aspect Scale of a camera to calculate HUD placements
    /// </summary>
    public float AspectScale
    {
        get
        {
            return m_AspectScale;
        }
    }

    /// <summary>
    /// Gets the current camera behaviour
    /// </summary>
    public CameraBehaviour CurrentBehaviour
    {
        get
        {
            return m_CurrentBehaviour;
        }
    }
    void Start()
    {
        if (mainCameraSkyQuad != null)
        {
            mainCameraSkyQuad.gameObject.SetActive(false);
        }
        CameraBehaviour[] behaviours = GetComponentsInChildren<CameraBehaviour>();
        m_ChildBehaviours = new Dictionary<string, CameraBehaviour>();

        CurvedWorldController = GetComponent<MiderelCurvedWorldController>();
        
        foreach (CameraBehaviour behaviour in behaviours)
        {
            // The key is the object name after its first underscore, so "Cam_Run" registers as
            // "Run"; two objects with the same suffix throw on Add.
            m_ChildBehaviours.Add(behaviour.name.Substring(behaviour.name.IndexOf('_') + 1), behaviour);
            behaviour.controller = this;
            behaviour.Reset();
        }

        // The first behaviour is applied without a blend, since there is nothing to blend from
        // yet.
        BeginUse(defaultBehaviour, false);
        m_AspectScale = 3.0f / 2.0f;

        // Debug toggle that swaps which camera object is active.
        MoonBug.AddToggle(-1, "Smooth Camera", m_isSmoothCam, bOnOffToggle);
        
    }

    private void LateUpdate()
    {

        if (m_CurrentBehaviour != null)
        {
            // Bends are zeroed each frame because each active behaviour adds its share, weighted
            // by transition progress.
            CurvedWorldController._V_CW_X_Bend_Size_GLOBAL = 0.0f;
            CurvedWorldController._V_CW_Y_Bend_Size_GLOBAL = 0.0f;

            m_CurrentBehaviour.InternalUpdate();
            m_CurrentBehaviour.InterpolateUpdateResults();

            // The current behaviour adds its bend weighted by progress, and the outgoing one adds
            // the remainder, so the two weights always sum to 1.
            m_CurrentBehaviour.DoCurvedWorld (CurvedWorldController,m_lastTransitionTime); 


            if (InTransition)
            {
                // During a transition both behaviours keep updating so the blend follows two live
                // cameras.
                lastBehaviour.InternalUpdate();
                lastBehaviour.InterpolateUpdateResults();
                lastBehaviour.DoCurvedWorld(CurvedWorldController,1.0f - m_lastTransitionTime);

                // Transition time and factor is used to control the transition between cameras so really long transitions can be effected, like from the helicopter section to release.
                time += Time.deltaTime;
                // Progress is elapsed time over total duration; 0.3 s into a 1.2 s transition
                // gives 0.25.
                m_lastTransitionTime = time / m_currentTransitionTime;
                if (m_lastTransitionTime >= 1.0f)
                {
                    InTransition = false;
                    m_lastTransitionTime = 1.0f;
                    // The outgoing behaviour ends on the frame progress reaches 1, but that frame
                    // still blends with it.
                    EndUse(lastBehaviour);
                }

                // Interpolation goes each way, using AnimationCurve so we can get some more artistic control over it or use Ease In Out to have a really smooth transition
                float curve = m_TransitionCurve.Evaluate(m_lastTransitionTime);

                mainCameraTransform.localPosition = Vector3.Lerp(lastBehaviour.m_Transform.localPosition, m_CurrentBehaviour.m_Transform.localPosition, curve);
                mainCameraTransform.localRotation = Quaternion.Lerp(lastBehaviour.m_Transform.localRotation, m_CurrentBehaviour.m_Transform.localRotation, curve);
                // FOV is blended linearly by the same curve value as position and rotation.
                mainCamera.fieldOfView = lastBehaviour.fieldOfView * (1 - curve) + m_CurrentBehaviour.fieldOfView * curve;
            }
            else
            {
                mainCameraTransform.localPosition = m_CurrentBehaviour.m_Transform.localPosition;
                mainCameraTransform.localRotation = m_CurrentBehaviour.m_Transform.localRotation;
                mainCamera.fieldOfView = m_CurrentBehaviour.fieldOfView;
            }

        }
        
    }

    /// <summary>
    /// Chanegs the camera's behavioural variant
    /// </summary>
    /// <param name="variant">Variant to be used</param>
    public void SetBehvaiourVariant(string variant)
    {
        m_CurrentBehaviourVariant = variant;
    }

    /// <summary>
    /// Gets the current behaviour variant in use
    /// </summary>
    /// <returns>Multicam variant</returns>
    public string GetBehaviourVariant()
    {
        return m_CurrentBehaviourVariant;
    }

    /// <summary>
    /// Sets the current camera behaviour instantly with no time to transition between new attributes
    /// </summary>
    /// <param name="behaviour">Camera behaviour name of behaviour to use</param>
    public void BeginUse(string behaviour, bool useTransition = true)
    {
        BeginUse(GetBehaviour(behaviour), useTransition);
    }

    /// <summary>
    /// Sets the current camera behaviour with a transition time to smooth any changes made
    /// </summary>
    /// <param name="behaviour">Camera behaviour name of behaviour to use</param>
    /// <param name="t">Transition time</param>
    public void BeginUse(string behaviour, float t)
    {
        // The duration passed in overwrites the one chosen from transition data or the behaviour
        // default.
        BeginUse(GetBehaviour(behaviour), true);
        m_currentTransitionTime = t;
    }

    /// <summary>
    /// Sets the current camera behaviour on a GameObject instance; needs to be set to instantiated before using;
    /// </summary>
    /// <param name="behaviour">Reference to the current camera class</param>
    public void BeginUse(CameraBehaviour behaviour, bool useTransition = true)
    {
        // Requesting the behaviour that is already current does nothing, so its transition is not
        // restarted.
        if (behaviour != null && behaviour != m_CurrentBehaviour)
        {
            // Ensure we use the mid-transition's instance instead of all three in "EndUse" so we dont lose data during transitions
            if (InTransition && lastBehaviour != null)
                lastBehaviour.EndUse();

            // Call the proper methods
            behaviour.BeginUse();
            // Updated once up front so its transform and FOV are valid before the first blended
            // frame.
            behaviour.InternalUpdate();

            // Store previous behaviour for transitioning when needed
            lastBehaviour = m_CurrentBehaviour;
            m_CurrentBehaviour = behaviour;

            // Begin transitioning between values
            InTransition = useTransition && lastBehaviour != null;

            // Gathering Transition Data
            TransitionData data = GetTransition(lastBehaviour, m_CurrentBehaviour);
            // An entry in the transition table for this pair overrides the destination's default
            // duration.
            if (data != null)
                m_currentTransitionTime = data.Time;
            else
                m_currentTransitionTime = m_CurrentBehaviour.m_DefaultTransitionTime;

            // If we're transitioning, begin interpolating values else display native values
            m_lastTransitionTime = 0.0f;
            // Skipping the blend depends on the destination's default time, not on table data, so
            // a zero default snaps even when the table gives a duration.
            if (!useTransition || lastBehaviour == null || m_CurrentBehaviour.m_DefaultTransitionTime <= 0f)
            {
                m_lastTransitionTime = 1.0f;
                // The full bend is applied at once because no blend will run.
                m_CurrentBehaviour.DoCurvedWorld (CurvedWorldController,1.0f);
            }

            // Finally evaluate the time between both current and suspended behaviour modes
            if (InTransition)
                time = m_currentTransitionTime * m_lastTransitionTime;
        }
    }

    /// <summary>
    /// Cancels use of the camera behaviour, deactivating any and all event methods for that behaviour instance
    /// </summary>
    /// <param name="behaviour">Reference to the current camera class</param>
    void EndUse(CameraBehaviour behaviour)
    {
        behaviour.EndUse();
    }

    public bool HasBehaviour(string sBehaviourName)
    {
        return (GetBehaviour(sBehaviourName) != null);
    }



    /// <summary>
    /// Gets a reference to a camera behaviour instance using a string identifier
    /// </summary>
    /// <param name="behaviour">Camera behaviour identifier to use</param>
    /// <returns>Returns a camera behaviour instance if a valid behaviour string was given, otherwise null</returns>
    CameraBehaviour GetBehaviour(string behaviour)
    {
        if (m_ChildBehaviours != null)
        {
            // A name plus the current variant, such as "Run_Night", is tried before the plain
            // name, so variants override base behaviours.
            string sVariantName = string.Format("{0}_{1}", behaviour, m_CurrentBehaviourVariant);

            CameraBehaviour foundBehaviour;
            if (m_ChildBehaviours.TryGetValue(sVariantName, out foundBehaviour))
            {
                return foundBehaviour;
            }

            if (m_ChildBehaviours.TryGetValue(behaviour, out foundBehaviour))
            {
                return foundBehaviour;
            }
        }

        return null;
    }

    public void ClearCameraBehaviour()
    {
        if (lastBehaviour != null)
        {
            EndUse(lastBehaviour);
        }

        if (m_CurrentBehaviour != null)
        {
            EndUse(m_CurrentBehaviour);
        }

        m_CurrentBehaviour = null;
        lastBehaviour = null;
    }

    TransitionData GetTransition(CameraBehaviour sourceBehaviour, CameraBehaviour destBehaviour)
    {
        for (int i = 0; i < m_TransitionData.Length; i++)
        {
            // A table row matches when the source is in its Source list and the destination in its
            // Destination list; the first matching row wins.
            int sourceIndex = System.Array.IndexOf<CameraBehaviour>(m_TransitionData[i].Source, sourceBehaviour);
            int destIndex = System.Array.IndexOf<CameraBehaviour>(m_TransitionData[i].Destination, destBehaviour);

            if (sourceIndex != -1 && destIndex != -1)
            {
                return m_TransitionData[i];
            }
        }

        return null;
    }


    #region FNFS_BENDS

    public MiderelCurvedWorldController CurvedWorldController
    {
        get; private set;
    }

    public bool CurveWorld
    {
        get
        {
            // The getter returns the disabled flag, so true means curving is off.
            return CurvedWorldController.bIsDisabled;
        }
        set
        {
            CurvedWorldController.bIsDisabled = value;
        }

    }

    #endregion

    /// <summary>
    /// Never assigned here, so the toggle is registered with its default value.
    /// </summary>
    bool m_isSmoothCam;

    private void bOnOffToggle(bool onoff)
    {
        m_SmoothCamera.SetActive(onoff);
        m_MainCamera.SetActive(!onoff);
        
    }

}
