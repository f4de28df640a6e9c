using System;
using UnityEngine;

/// <summary>
/// Counts a shown number towards a target over a set time, on an optional label and an optional
/// bar that fills from 0 to BarUpperValue.
/// </summary>
public class AnimatedValue : MonoBehaviour
{
	[SerializeField]
	UILabel m_Label;

	[SerializeField]
	UIProgressBar m_Bar;

	[SerializeField]
	[Tooltip("Seconds taken to count to a new target, however far it is.")]
	float m_Duration = 1f;

	/// <summary>
	/// Each step of the count: the bar fraction, and the shown value clamped to 0..BarUpperValue.
	/// </summary>
	public Action<float, int> OnValueChanged;

	/// <summary>
	/// The target, once the count has reached it.
	/// </summary>
	public Action<int> OnValueSettled;

	int m_BarUpperValue;
	int m_TargetValue;
	float m_CurrentValue;
	float m_Speed;
	bool m_Animating;

	public int BarUpperValue
	{
		get
		{
			return m_BarUpperValue;
		}
	}

	public void SetBarUpperValue(int value)
	{
		m_BarUpperValue = value;
	}

	public void SetTargetValue(int value, bool immediate)
	{
		m_TargetValue = value;
		if (immediate || m_Duration <= 0f)
		{
			m_CurrentValue = value;
			Settle();
		}
		else
		{
			m_Speed = Mathf.Abs(m_TargetValue - m_CurrentValue) / m_Duration;
			m_Animating = true;
		}
	}

	void Update()
	{
		if (m_Animating)
		{
			// Unscaled, so the count keeps going in menus shown while the game is paused.
			m_CurrentValue = Mathf.MoveTowards(m_CurrentValue, m_TargetValue, m_Speed * Time.unscaledDeltaTime);
			if (Mathf.Approximately(m_CurrentValue, m_TargetValue))
			{
				m_CurrentValue = m_TargetValue;
				Settle();
			}
			else
			{
				Apply();
			}
		}
	}

	void Settle()
	{
		m_Animating = false;
		Apply();
		if (OnValueSettled != null)
		{
			OnValueSettled(m_TargetValue);
		}
	}

	void Apply()
	{
		int shown = Mathf.RoundToInt(m_CurrentValue);
		float fraction = 1f;
		if (m_BarUpperValue > 0)
		{
			fraction = Mathf.Clamp01(m_CurrentValue / m_BarUpperValue);
			shown = Mathf.Clamp(shown, 0, m_BarUpperValue);
		}

		if (m_Label != null)
		{
			m_Label.text = shown.ToString("#,0");
		}
		if (m_Bar != null)
		{
			m_Bar.value = fraction;
		}
		if (OnValueChanged != null)
		{
			OnValueChanged(fraction, shown);
		}
	}
}
