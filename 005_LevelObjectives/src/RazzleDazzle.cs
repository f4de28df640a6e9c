using UnityEngine;

/// <summary>
/// An attention effect on a tile: its effect objects are shown and a glow widget pulses its alpha
/// while the component is enabled.
/// </summary>
public class RazzleDazzle : MonoBehaviour
{
	[SerializeField]
	GameObject[] m_EffectObjects;

	[SerializeField]
	UIWidget m_Glow;

	[SerializeField]
	float m_MinAlpha = 0.3f;

	[SerializeField]
	float m_MaxAlpha = 1f;

	[SerializeField]
	[Tooltip("Pulses a second.")]
	float m_PulseRate = 1f;

	float m_Time;

	/// <summary>
	/// Starts the pulse again from its lowest point.
	/// </summary>
	public void ResetRazzleDazzle()
	{
		m_Time = 0f;
		ApplyGlow();
	}

	/// <summary>
	/// Shows or hides the effect objects and the glow.
	/// </summary>
	public void SetActive(bool active)
	{
		if (m_EffectObjects != null)
		{
			for (int i = 0; i < m_EffectObjects.Length; i++)
			{
				if (m_EffectObjects[i] != null)
				{
					m_EffectObjects[i].SetActive(active);
				}
			}
		}
		if (m_Glow != null)
		{
			m_Glow.gameObject.SetActive(active);
		}
	}

	void Update()
	{
		m_Time += Time.unscaledDeltaTime;
		ApplyGlow();
	}

	void ApplyGlow()
	{
		if (m_Glow != null)
		{
			m_Glow.alpha = Mathf.Lerp(m_MinAlpha, m_MaxAlpha, Mathf.PingPong(m_Time * m_PulseRate * 2f, 1f));
		}
	}
}
