// Stand-in for NGUI's UIButtonColor: a button's normal, hover, pressed and disabled state, shown in its target widget's colour (set at once, not tweened).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>
	/// The object whose widget changes colour; this object when not set.
	/// </summary>

	public GameObject tweenTarget;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);

	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	public Color disabledColor = Color.grey;

	public float duration = 0.2f;

	[System.NonSerialized] protected Color mStartingColor;
	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] protected UIWidget mWidget;
	[System.NonSerialized] protected State mState = State.Normal;

	public State state { get { return mState; } set { SetState(value, false); } }

	/// <summary>
	/// The colour of the Normal state, taken from the widget when the button starts.
	/// </summary>

	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;

			State st = mState;
			mState = State.Disabled;
			SetState(st, false);
		}
	}

	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	public void ResetDefaultColor () { defaultColor = mStartingColor; }

	public void CacheDefaultColor () { if (!mInitDone) OnInit(); }

	protected virtual void Start ()
	{
		if (!mInitDone) OnInit();
		if (!isEnabled) SetState(State.Disabled, true);
	}

	protected virtual void OnInit ()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		if (tweenTarget != null) mWidget = tweenTarget.GetComponent<UIWidget>();

		// Only a widget target is coloured here; NGUI's class also handles a renderer or light
		// target.
		if (mWidget != null)
		{
			mDefaultColor = mWidget.color;
			mStartingColor = mDefaultColor;
		}
	}

	protected virtual void OnEnable ()
	{
		if (mInitDone) OnHover(UICamera.IsHighlighted(gameObject));

		if (UICamera.currentTouch != null)
		{
			if (UICamera.currentTouch.pressed == gameObject) OnPress(true);
			else if (UICamera.currentTouch.current == gameObject) OnHover(true);
		}
	}

	protected virtual void OnDisable ()
	{
		if (mInitDone && mState != State.Normal)
		{
			SetState(State.Normal, true);
		}
	}

	protected virtual void OnHover (bool isOver)
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(isOver ? State.Hover : State.Normal, false);
		}
	}

	protected virtual void OnPress (bool isPressed)
	{
		if (isEnabled && UICamera.currentTouch != null)
		{
			if (!mInitDone) OnInit();

			if (tweenTarget != null)
			{
				if (isPressed)
				{
					SetState(State.Pressed, false);
				}
				else if (UICamera.currentTouch.current == gameObject)
				{
					if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
						SetState(State.Hover, false);
					else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && UICamera.hoveredObject == gameObject)
						SetState(State.Hover, false);
					else SetState(State.Normal, false);
				}
				else SetState(State.Normal, false);
			}
		}
	}

	public virtual void SetState (State state, bool instant)
	{
		if (!mInitDone)
		{
			mInitDone = true;
			OnInit();
		}

		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	/// <summary>
	/// Sets the colour at once, ignoring instant and duration; NGUI's class tweens it over duration
	/// unless instant is set.
	/// </summary>
	public void UpdateColor (bool instant)
	{
		if (mWidget == null) return;

		switch (mState)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}
}
