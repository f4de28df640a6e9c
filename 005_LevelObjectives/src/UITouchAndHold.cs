/*
 * Drives a hold-and-release prompt: while the primary mouse button or touch is held, the widget
 * follows the pointer and time runs normally. Once it is let go, time is held near zero until the
 * optional release tween starts, after which the prompt hides itself. Pressing plays tweenScale
 * forward and releasing plays it back, and FinishPress, registered in Awake as its finish
 * callback, decides whether the bounce tween takes over. Disable restores the time scale and the
 * player's jump flag before hiding the prompt's grandparent object.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class UITouchAndHold : MonoBehaviour 
{	
	[SerializeField]
	private Camera m_InputCamera;
	
	[SerializeField]
	private TweenScale tweenScale;
	
	[SerializeField]
	private TweenScale tweenBounce;
	
	[Tooltip("Optional")]
	[SerializeField]
	private TweenScale releaseTween;
	
	[SerializeField]
	private Vector3 m_Offset;
	
	private bool pressing;
	private bool queuePress;
	
	private Vector3 releaseOffset;
	private bool finishingRelease;
	private UIWidget widget;

	private void Awake()
	{
		// Position at Awake, reused as the spot the prompt snaps back to whenever the button is
		// up.
		releaseOffset = transform.position;
		tweenScale.AddOnFinished(new EventDelegate.Callback(this.FinishPress));
		widget = gameObject.GetComponent<UIWidget>();
	}
	
	private void Start()
	{
		SingletonMonoBehaviour<PlayerController>.Instance.OnPerfectKickerRamp += OnPerfectKickerRamp;
	}

	private void LateUpdate()
	{
		if( !Input.GetMouseButton(0) )
		{
			// Without a release tween, or before it has begun, time is all but stopped, using a
			// tiny positive scale.
			if (releaseTween == null || releaseTween.tweenFactor <= 0F)
			{
				Time.timeScale = float.Epsilon;
				return;
			}
		}
		
		// The threshold catches the epsilon set above, so only a frozen scale is reset and any
		// other slow-motion value is left alone.
		if (Time.timeScale <= 1e-06f)
        {
            Time.timeScale = 1;
        }
	}
	
	private void Update()
	{
		// Runs once per enable because OnEnable clears finishingRelease; the widget switched off
		// here is turned back on in OnDisable.
		if (!finishingRelease && releaseTween && releaseTween.tweenFactor > 0F)
		{
			finishingRelease = true;

			base.Invoke("Disable", 0.5f);

			widget.enabled = false;
		}
		
		if( Input.GetMouseButton(0) )
		{
			// The first held frame starts the grow tween; every later held frame keeps the
			// player's jump blocked.
			if (!pressing)
			{
				pressing = true;
				
				tweenScale.enabled = true;
				tweenScale.PlayForward();
				
				tweenBounce.enabled = false;
			}
			else
			{
				SingletonMonoBehaviour<PlayerController>.Instance.tutAllowJump = false;
			}
			
			UpdateControlCrosshair();
		}
		else
		{
			// queuePress stays true until FinishPress runs, so the reverse tween starts once per
			// release instead of every frame.
			if (!queuePress)
			{
				pressing = false;
				queuePress = true;
				tweenScale.enabled = true;
				tweenScale.PlayReverse();
				
				tweenBounce.enabled = false;
			}
			transform.position = releaseOffset;
		}
		
		
		if( SingletonMonoBehaviour<QuarterPipeController>.Instance.OverWindow && gameObject.activeInHierarchy )
		{
			Disable();
		}
	}

	private void OnPerfectKickerRamp()
	{
		if (gameObject.activeInHierarchy)
		{
			Disable();
		}
	}

	/// <summary>
	/// Finish callback of tweenScale in both directions: if still held, the bounce tween takes
	/// over; clearing queuePress lets the next release reverse again.
	/// </summary>
	private void FinishPress()
	{
		if (!Input.GetMouseButton(0))
		{
			pressing = false;
		}
		else
		{
			tweenBounce.enabled = true;
		}
		
		queuePress = false;
		tweenScale.enabled = false;
	}
	
	private void UpdateControlCrosshair()
	{
		// Set object position
		transform.position = GestureRecognizer.Utility.WorldCoordinateForGesturePoint(m_InputCamera, Input.mousePosition) + m_Offset;
	}

	public void EnableControllerHoldUpdate()
	{
		SingletonMonoBehaviour<PlayerController>.Instance.tutAllowJump = true;
	}
	
	public void Disable()
	{
		EnableControllerHoldUpdate();
		tweenScale.enabled = false;
		tweenBounce.enabled = false;
		pressing = false;
		queuePress = false;
		if (Time.timeScale <= 1e-06f)
		{
			Time.timeScale = 1;
		}
		// Hides the grandparent, which fires OnDisable and so re-enables the widget for the next
		// showing.
		transform.parent.parent.gameObject.SetActive(false);
	}

	public void OnEnable()
	{
		finishingRelease = false;
	}

	public void OnDisable()
	{
		EnableControllerHoldUpdate();
		widget.enabled = true;
	}
}
