/*
 * Shows a currency balance from the user's settings on a label and, when coins are added, counts
 * the label up to the new total over two seconds. Subclasses name the setting, and
 * IncrementCoinCount starts an animation that Update steps each frame unless per-frame refreshing
 * is switched on.
 */
using UnityEngine;

public abstract class CurrencyContainerBase : MonoBehaviour
{
	[Header("-UI Connections-")]
	public UILabel m_coins;

	[Header("-Misc-")]
	public bool m_updateValuesEveryFrame = false;

	private int m_displayedValue;
	private int m_targetValue;
	private int m_actualTargetValue;
	private float m_animTime = 0;

	protected abstract string m_CurrencyName { get; }

	public abstract void AddCoinsCallback();

	public void OnEnable()
	{
		UpdateValues();
	}

	public void Update()
	{
		if (m_updateValuesEveryFrame)
			UpdateValues();
		else if (m_animTime > 0)
		{
			m_animTime -= Time.deltaTime;
			// Progress runs from 0 to 1 as m_animTime falls from 2 to 0. For example, counting
			// from 100 toward 300, one second in gives 200.
			m_displayedValue = (int)Mathf.Lerp(m_targetValue, m_actualTargetValue, (2f - m_animTime) / 2f);
			m_coins.text = m_displayedValue.ToString("N0");
			if (m_animTime <= 0)
			{
				m_displayedValue = m_actualTargetValue;
				m_animTime = 0;
			}
		}
	}

	protected virtual void UpdateValues()
	{
		int value;
		User.Instance.GetSetting(m_CurrencyName, out value);
		m_displayedValue = value;
		m_actualTargetValue = value;
		m_coins.text = value.ToString("N0");
	}

	public void IncrementCoinCount(int count)
	{
		m_animTime = 2f;
		m_actualTargetValue += count;
		m_targetValue = m_displayedValue;
	}
}
