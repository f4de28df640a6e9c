using UnityEngine;

/// <summary>
/// Full-screen fade driven by a TweenAlpha on the flash sprite; the tween is started a frame after
/// FadeScreen so the panel is active first.
/// </summary>
public class ScreenFade : UIScreen 
{	
	[SerializeField]
	private float m_DefaultFadeTime = 0.5f;
	// Delegates
	public delegate void UICallback();

	// States
	private enum eState
	{
		None,
		Fading,
		Unfading,
		DelayedPostAction,
	}

	// Private Vars
	// Tween to control the colors of the fade out screen
	private TweenAlpha m_tweenAlpha;
	private UICallback m_FadeCallback;
	private eState m_State;
	private eState m_PostDelayState;
	private float m_PostDelayTime;
	private UIPanel m_panel;	
	private GameObject m_object;
    private bool m_isFadingOut = false;

	private UISprite fadeFlashSprite;

	/*
	 * Properties
	 */
	public bool IsFading
	{
		get{	return m_State != eState.None;	}
	}

	// Use this for initialization
	public override void Start () 
	{
		base.Start ();

		// Get the game object and initially hide
		m_panel = SingletonMonoBehaviour<UI>.Instance.GetPanel ("FadeScreenUI");
		if (m_panel == null) {
			MoonBug.LogError ("NGUI Misconfigured : Fade Screen Ui", false);
			return;
		}
		m_object = m_panel.gameObject;

		// Get the Tween for fading in the screen
		fadeFlashSprite = SingletonMonoBehaviour<UI>.Instance.GetSprite ("FadeFlashSprite");
		m_tweenAlpha = fadeFlashSprite.gameObject.GetComponent<TweenAlpha> ();
		fadeFlashSprite.alpha = 0;
	}
		
	// Update this screen
	void Update () 
	{
		// Frames longer than 0.2 seconds are skipped so a hitch does not start the tween
		// mid-stall; the state waits for the next short frame.
		if (Time.deltaTime < 0.2f/*5fps*/) 
		{
            switch (m_State)
            {
                case eState.None:
                    break;

                case eState.DelayedPostAction:
                    m_PostDelayTime -= Time.unscaledDeltaTime;
                    if (m_PostDelayTime <= 0f)
                        m_State = m_PostDelayState;
                    break;

                case eState.Fading:
                    if (!m_object.activeSelf)
                    {
                        m_object.SetActive(true);
                    }
                    m_State = eState.None;
                    // Reverse, reset, reverse again so the tween restarts from its far end
                    // regardless of which direction it last ran.
                    m_tweenAlpha.PlayReverse();
                    m_tweenAlpha.ResetToBeginning();
                    m_tweenAlpha.PlayReverse();
                    m_isFadingOut = false;
                    break;

                case eState.Unfading:
                    if (!m_object.activeSelf)
                    {
                        m_object.SetActive(true);
                    }
                    m_State = eState.None;
                    m_tweenAlpha.PlayForward();
                    m_tweenAlpha.ResetToBeginning();
                    m_tweenAlpha.PlayForward();
                    m_isFadingOut = true;
                    break;
            }
        }
	}

	// Fade the screen
	public void FadeScreen( bool inward, Color color, UICallback callback, float delayPostTime = 0f )
	{
		FadeScreen (inward, color, callback, delayPostTime, m_DefaultFadeTime);
	}
	public void FadeScreen( bool inward, Color color, UICallback callback, float delayPostTime, float fadeTime )
	{
		MoonBugHelper.Log ("Fading : " + inward, gameObject, false);

		// Set the callback
		m_FadeCallback = callback;

		// Make the screen active: A TweenAlpha component will control it fading in.
		m_tweenAlpha.enabled = false;
		m_tweenAlpha.duration = fadeTime;
		// A tiny nonzero delay keeps the tween from applying its start value on the same frame the
		// colour is set.
		m_tweenAlpha.delay = 0.001f;

		// Set whether this is a 'reverse' fade or not (fading out or fading in)
		m_State = eState.None;
		if( inward ) 
		{
			if( fadeTime > 0 ) 
			{
				// Inward fades start almost transparent rather than at zero alpha.
				color.a = 0.01f;
				m_State = eState.Fading;
			} 
			else 
			{
				color.a = 1f;	// Just turn on instantly
				if( !m_object.activeSelf )
				{
					m_object.SetActive( true );
				}
			}
		} 
		else 
		{
			if( fadeTime > 0 ) 
			{
				color.a = 1f;
				m_State = eState.Unfading;
				if( !m_object.activeSelf )
				{
					m_object.SetActive( true );
				}
			} 
			else 
			{
				color.a = 0f;	// Just turn off instantly
				if( m_object.activeSelf ) 
				{
					m_object.SetActive( false );
				}
			}
		}

		m_tweenAlpha.value = color.a;
		fadeFlashSprite.color = color;

		// Figure out when to do the callback
		if( delayPostTime > 0f )
		{
			// Invoke the completion delegate after our delay
			m_PostDelayTime = delayPostTime;
			// The pending fade state is parked until the delay runs out, so the tween does not
			// start until then.
			m_PostDelayState = m_State;
			m_State = eState.DelayedPostAction;
		}

		if (m_object.activeSelf) 
		{
			NGUITools.ImmediatelyCreateDrawCalls (m_object);
		}
	}

	// This function is called when the fade screen has finished its tween
	public void FadeCallback()
	{
		// Invoke the completion delegate after our tween has finished
		if( m_FadeCallback != null )
		{
			// Callback is cleared before it is invoked so a callback that starts another fade can
			// set a new one without it being wiped.
			UICallback temp = m_FadeCallback;
			m_FadeCallback = null;
			temp();
		}

		// Only a fade toward transparency hides the panel once the tween ends.
		if (m_isFadingOut) 
		{
			m_object.SetActive (false);
		}
	}

	// Flash the screen
	public void Flash()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel( "FadeScreenFlash", true );
	}

	public void FlashCallback()
	{	

		UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel( "FadeScreenFlash" );
		panel.gameObject.SetActive( false );

	}

    public void FlashDeath()
    {
        // One-second fade from opaque white to clear.
        FadeScreen(false, Color.white, null, 0f, 1.0f);
	}

	// Reset everything
	public void ResetAll()
	{
		SingletonMonoBehaviour<UI>.Instance.DisplayPanel( "FadeScreenFlash", false );
	}

}
