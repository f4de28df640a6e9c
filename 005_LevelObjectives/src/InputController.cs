/// <summary>
/// The control states activated this frame: swipes by direction, taps and actions. The swipe
/// interpreter sets them and clears them at the start of the next frame.
/// </summary>
public class InputController
{
    public enum State
    {
        None,
        Up,
        Down,
        Left,
        Right,
        SwipeLeft,
        SwipeRight,
        TAP,
        DOUBLE_TAP,
        ACTION_LEFT,
        ACTION_RIGHT,
        Count
    }

    private bool[] m_States = new bool[(int)State.Count];

    public bool WasActivated( State state )
    {
        return state > State.None && state < State.Count && m_States[(int)state];
    }

    public void SetState( State state, bool active )
    {
        if ( state > State.None && state < State.Count )
        {
            m_States[(int)state] = active;
        }
    }

    public void Reset()
    {
        for ( int i = 0; i < m_States.Length; i++ )
        {
            m_States[i] = false;
        }
    }
}
