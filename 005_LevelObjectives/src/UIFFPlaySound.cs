/*
 * Plays a named sound when the chosen UI event reaches this object. Each event message checks
 * `trigger`, and hover and press states are deduplicated through `mIsOver`. Matching events call
 * `OnActivate`, which looks up `m_SoundName` through `UISoundManager.Instance` and plays the clip.
 * `Play` is the only path for the `Custom` trigger.
 */
using UnityEngine;

public class UIFFPlaySound : MonoBehaviour {
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
		OnDisable,
	}

	public Trigger trigger = Trigger.OnClick;
	public string m_SoundName = string.Empty;	
	private bool mIsOver = false;
	private bool mIsEnabled { get
	{
		if (!enabled) return false;
		UIButton btn = GetComponent<UIButton>();
		// Without a `UIButton`, only this component's own enabled flag matters.
		return btn == null || btn.isEnabled;
	}}

	void OnEnable ()
	{
		if (trigger == Trigger.OnEnable)
			OnActivate();
	}

	void OnDisable ()
	{
		if (trigger == Trigger.OnDisable)
			OnActivate();
	}

	void OnHover(bool isOver)
	{
		if (trigger == Trigger.OnMouseOver)
		{
			// Staying over the object plays once, since a repeated hover state returns early.
			if (mIsOver == isOver) return;
			mIsOver = isOver;
		}

		if (mIsEnabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
				(!isOver && trigger == Trigger.OnMouseOut))
			{
				OnActivate();
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if (trigger == Trigger.OnPress)
		{
			if (mIsOver == isPressed) return;
			mIsOver = isPressed;
		}

		if (mIsEnabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) ||
				(!isPressed && trigger == Trigger.OnRelease))
			{
				OnActivate();
			}
		}
	}

	void OnClick ()
	{
		if (mIsEnabled && trigger == Trigger.OnClick)
		{
			OnActivate();
		}
	}

	void OnSelect (bool isSelected)
	{
		if (mIsEnabled)
		{
			// Controller selection acts as hovering, while other schemes react only to
			// deselection.
			if (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller)
				OnHover(isSelected);
		}
	}

	public void Play()
	{
		OnActivate();
	}

	void OnActivate ()
	{
		// An empty name, or a lookup that returns null, plays nothing and raises no error.
		if (!string.IsNullOrEmpty(m_SoundName))
		{
			var sound = UISoundManager.Instance.GetSound(m_SoundName);
			
			if (sound != null)
			{
				sound.PlayClip();
			}
		}
	}
}
