using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Core of a lane runner: velocity and gravity values from the control settings, lane positions,
/// distance travelled, control input and a cast based trigger system. The subclass moves the
/// runner; this class turns the frame's input into Controls* calls and scores the distance.
/// </summary>
public abstract class FFEndlessRunnerBase<TSelf, TSettings> : SingletonMonoBehaviour<TSelf>
    where TSelf : MonoBehaviour
    where TSettings : ControlSettings
{
    public enum eControlState
    {
        None,
        Jump,
        Duck
    }

    [SerializeField, Header( "~ Control Settings ~" )]
    protected TSettings[] m_ControlSettings;

    protected TSettings m_CurrentControlSettings;
    protected InputController m_InputController;
    protected eControlState m_ControlState;
    protected bool m_BufferedTap;                                  // A tap waiting for ControlsTap to take it

    protected GameObject m_GameObject;

    // ********** Movement **********

    protected bool m_OnGround;
    protected Vector3 m_CurrentLanePosition;                       // Lane position the runner has reached
    protected Vector3 m_NextLanePosition;                          // Lane position the runner is heading to
    protected Vector3 m_InterpolatedLanePosition;                  // Lane position this frame, with any side offset
    protected Quaternion m_InterpolatedLaneOrientation;

    protected float m_CurrentVelocity;
    protected float m_TargetVelocity;
    protected float m_MinVelocity;                                 // Slowest the runner is meant to run
    protected float m_MaxVelocity;
    protected float m_Acceleration;
    protected float m_Deceleration;
    protected float m_Drag;
    protected float m_Mass;
    protected float m_Gravity;
    protected float m_GravityScale;                                // Gravity force: m_Gravity * m_Mass

    protected float m_Distance;
    protected float m_DistanceUnscaled;
    private int m_DistanceScore;                                   // Distance points already given

    // ********** Collisions **********

    protected List<Collider> m_NewCollider = new List<Collider>();  // Colliders hit this frame
    protected List<Collider> m_LastCollider = new List<Collider>(); // Colliders hit last frame

    public float CurrentVelocity
    {
        get { return m_CurrentVelocity; }
    }

    /// <summary>
    /// Distance covered at the current velocity this frame.
    /// </summary>
    public float CurrentVelocityDelta
    {
        get { return m_CurrentVelocity * Time.deltaTime; }
    }

    public float MinVelocity
    {
        get { return m_MinVelocity; }
    }

    public float MaxVelocity
    {
        get { return m_MaxVelocity; }
    }

    public virtual float TargetVelocity
    {
        get { return m_TargetVelocity; }
        set { m_TargetVelocity = value; }
    }

    public float DistanceUnscaled
    {
        get { return m_DistanceUnscaled; }
    }

    public bool OnGround
    {
        get { return m_OnGround; }
    }

    public Vector3 InterpolatedLanePosition
    {
        get { return m_InterpolatedLanePosition; }
    }

    public Quaternion InterpolatedLaneOrientation
    {
        get { return m_InterpolatedLaneOrientation; }
    }

    public override void Awake()
    {
        base.Awake();
        m_GameObject = gameObject;
    }

    public virtual void Start()
    {
        // The runner reads the same input state the swipe interpreter writes each frame.
        m_InputController = SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController;

        if ( m_ControlSettings != null && m_ControlSettings.Length > 0 )
        {
            ApplyControlSettings( m_ControlSettings[0] );
        }

        ResetVelocity();
        ResetDistance();
    }

    void FixedUpdate()
    {
        UpdateDistanceScore();
    }

    void ApplyControlSettings( TSettings settings )
    {
        m_CurrentControlSettings = settings;

        m_MinVelocity = settings.m_MinVelocity;
        m_MaxVelocity = settings.m_MaxVelocity;
        m_Acceleration = settings.m_Acceleration;
        m_Deceleration = settings.m_Deceleration;
        m_Drag = settings.m_Drag;
        m_Mass = settings.m_Mass;
        m_Gravity = settings.m_Gravity;
        m_GravityScale = m_Gravity * m_Mass;
    }

    /// <summary>
    /// Stops the runner; it speeds up toward the maximum velocity again.
    /// </summary>
    public void ResetVelocity()
    {
        m_CurrentVelocity = 0f;
        m_TargetVelocity = m_MaxVelocity;
    }

    public virtual void ResetDistance()
    {
        m_Distance = 0f;
        m_DistanceUnscaled = 0f;
        m_DistanceScore = 0;
    }

    public virtual void ClearControlStates()
    {
        m_BufferedTap = false;
        m_ControlState = eControlState.None;

        if ( m_InputController != null )
        {
            m_InputController.Reset();
        }
    }

    /// <summary>
    /// Swipe up asks ControlsJump, swipe down ControlsDuck; a tap is kept until ControlsTap takes it.
    /// </summary>
    protected virtual void UpdateControllerInput()
    {
        if ( m_InputController == null )
        {
            return;
        }

        if ( m_InputController.WasActivated( InputController.State.TAP ) )
        {
            m_BufferedTap = true;
        }

        if ( m_InputController.WasActivated( InputController.State.Up ) && ControlsJump() )
        {
            m_ControlState = eControlState.Jump;
        }

        if ( m_InputController.WasActivated( InputController.State.Down ) && ControlsDuck() )
        {
            m_ControlState = eControlState.Duck;
        }

        if ( m_BufferedTap && ControlsTap() )
        {
            m_BufferedTap = false;
        }
    }

    protected abstract bool ControlsJump();

    protected abstract bool ControlsDuck();

    protected abstract bool ControlsTap();

    /// <summary>
    /// Points for the distance travelled since the last call, one per m_DistancePerPoint; the
    /// remainder carries over.
    /// </summary>
    protected virtual int UpdateDistanceScore()
    {
        if ( m_CurrentControlSettings == null || m_CurrentControlSettings.m_DistancePerPoint <= 0f )
        {
            return 0;
        }

        int total = Mathf.FloorToInt( m_Distance / m_CurrentControlSettings.m_DistancePerPoint );
        int score = total - m_DistanceScore;
        m_DistanceScore = total;
        return score;
    }

    /// <summary>
    /// Compares the colliders hit this frame with those of last frame: a new one gets
    /// OnTriggerEnterInternal, one no longer hit gets OnTriggerExitInternal. Only the first max
    /// hits count.
    /// </summary>
    protected void CollisionsSystem( RaycastHit[] hits, int max )
    {
        m_NewCollider.Clear();

        int count = Mathf.Min( hits.Length, max );
        for ( int i = 0; i < count; i++ )
        {
            Collider collider = hits[i].collider;
            if ( collider == null || m_NewCollider.Contains( collider ) )
            {
                continue;
            }

            m_NewCollider.Add( collider );

            if ( !m_LastCollider.Contains( collider ) )
            {
                OnTriggerEnterInternal( hits[i], i );
            }
        }

        for ( int i = 0; i < m_LastCollider.Count; i++ )
        {
            if ( m_LastCollider[i] != null && !m_NewCollider.Contains( m_LastCollider[i] ) )
            {
                OnTriggerExitInternal( m_LastCollider[i] );
            }
        }

        m_LastCollider.Clear();
        m_LastCollider.AddRange( m_NewCollider );
    }

    public abstract void OnTriggerEnterInternal( RaycastHit hit, int index );

    public abstract void OnTriggerExitInternal( Collider collider );
}
