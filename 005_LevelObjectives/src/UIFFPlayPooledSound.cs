/*
 * Plays a pooled sound marker when the chosen UI event reaches this object. Each event message
 * checks `trigger` and passes into `OnActivate`, which plays `m_Sound`. `Play` fires it directly,
 * which is the only path for the `Custom` trigger. `SetSound` points the marker at another pack
 * and sound.
 */
using UnityEngine;

public class UIFFPlayPooledSound : MonoBehaviour {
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
	[SerializeField] private FFPooledAudio.FFSoundMarker m_Sound;
	[TextArea] [SerializeField] private string m_Notes = null;
	
	private bool mIsOver = false;
	/// <summary>
	/// False when this component is disabled, or when a `UIButton` on the same object is disabled.
	/// True when no `UIButton` is present.
	/// </summary>
	private bool mIsEnabled { get
	{
		if (!enabled) return false;
		UIButton btn = GetComponent<UIButton>();
		return btn == null || btn.isEnabled;
	}}

	void OnEnable ()
	{
		// `mIsEnabled` is not checked here, so enable and disable triggers play whatever the
		// button state.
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
			// A hover message repeating the current state is ignored, so staying over the object
			// plays only once.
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
			// `mIsOver` is reused to hold the pressed state, so repeated press messages with the
			// same value play once.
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
			// Deselection is always passed on as a hover-out. Selection counts as a hover only
			// under the controller scheme.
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
		m_Sound.Play();
	}
	
	public void SetSound(string packName, string soundName)
	{
		// Creates a marker when none is assigned; otherwise the existing marker is retargeted.
		if (m_Sound == null)
		{
			m_Sound = new FFPooledAudio.FFSoundMarker(packName, soundName);
		}
		else
		{
			m_Sound.SetSound(packName, soundName);
		}
	}
}
