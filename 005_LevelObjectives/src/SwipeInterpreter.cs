using UnityEngine;

/// <summary>
/// Turns the first touch (the left mouse button off mobile) into InputController states each
/// frame: a swipe by its main direction once it has moved m_SwipeDistance of the screen height,
/// a tap for a short press that barely moved, and a double tap for a second tap soon after the
/// first. Times are unscaled, so input still counts while the game is slowed down.
/// </summary>
public class SwipeInterpreter : SingletonMonoBehaviour<SwipeInterpreter>
{
    [SerializeField, Tooltip( "As a fraction of screen height" )]
    private float m_SwipeDistance = 0.06f;

    [SerializeField, Tooltip( "As a fraction of screen height" )]
    private float m_TapMaxDistance = 0.03f;

    [SerializeField]
    private float m_TapMaxTime = 0.3f;

    [SerializeField]
    private float m_DoubleTapTime = 0.3f;

    private InputController m_InputController = new InputController();
    private bool m_SwipeActive = true;
    private bool m_Pressed;                         // Is a touch in progress?
    private bool m_Swiped;                          // Has the current touch already swiped?
    private Vector2 m_TouchStartPosition;
    private Vector2 m_TouchPosition;                // Last position read
    private float m_TouchStartTime;
    private float m_LastTapTime = -1f;              // When the last single tap ended, -1 for none

    public InputController InputController
    {
        get { return m_InputController; }
    }

    public Vector2 TouchStartPosition
    {
        get { return m_TouchStartPosition; }
    }

    /// <summary>
    /// While false no touch is read and no state is set.
    /// </summary>
    public bool SwipeActive
    {
        get { return m_SwipeActive; }
        set
        {
            m_SwipeActive = value;
            if ( !m_SwipeActive )
            {
                m_Pressed = false;
            }
        }
    }

    /// <summary>
    /// Clears the states and forgets the touch in progress and the last tap.
    /// </summary>
    public void Reset()
    {
        m_InputController.Reset();
        m_Pressed = false;
        m_Swiped = false;
        m_LastTapTime = -1f;
    }

    void Update()
    {
        // States last one frame.
        m_InputController.Reset();

        if ( !m_SwipeActive )
        {
            return;
        }

        bool down;
        bool held;
        Vector2 position;
        ReadPointer( out down, out held, out position );

        if ( down )
        {
            m_Pressed = true;
            m_Swiped = false;
            m_TouchStartPosition = position;
            m_TouchStartTime = Time.unscaledTime;
        }

        if ( !m_Pressed )
        {
            return;
        }

        Vector2 drag = position - m_TouchStartPosition;

        if ( held )
        {
            if ( !m_Swiped && drag.magnitude >= Screen.height * m_SwipeDistance )
            {
                m_Swiped = true;
                m_InputController.SetState( SwipeDirection( drag ), true );
            }
            return;
        }

        // The touch has ended.
        m_Pressed = false;

        if ( !m_Swiped && Time.unscaledTime - m_TouchStartTime <= m_TapMaxTime && drag.magnitude <= Screen.height * m_TapMaxDistance )
        {
            if ( m_LastTapTime >= 0f && Time.unscaledTime - m_LastTapTime <= m_DoubleTapTime )
            {
                m_InputController.SetState( InputController.State.DOUBLE_TAP, true );
                m_LastTapTime = -1f;
            }
            else
            {
                m_InputController.SetState( InputController.State.TAP, true );
                m_LastTapTime = Time.unscaledTime;
            }
        }
    }

    static InputController.State SwipeDirection( Vector2 drag )
    {
        if ( Mathf.Abs( drag.x ) > Mathf.Abs( drag.y ) )
        {
            return drag.x > 0f ? InputController.State.Right : InputController.State.Left;
        }

        return drag.y > 0f ? InputController.State.Up : InputController.State.Down;
    }

    void ReadPointer( out bool down, out bool held, out Vector2 position )
    {
        if ( Application.isMobilePlatform )
        {
            if ( Input.touchCount > 0 )
            {
                Touch touch = Input.GetTouch( 0 );
                down = touch.phase == TouchPhase.Began;
                held = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
                position = touch.position;
            }
            else
            {
                down = false;
                held = false;
                position = m_TouchPosition;
            }
        }
        else
        {
            down = Input.GetMouseButtonDown( 0 );
            held = Input.GetMouseButton( 0 );
            position = Input.mousePosition;
        }

        m_TouchPosition = position;
    }
}
