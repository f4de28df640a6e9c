/*
 * Exposes a prefab's button to placeholders. Awake resolves the UIButton and caches its
 * pooled-sound components, which SetSfx and HasSfxTrigger then search by trigger.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class UIPlaceholderButtonTarget : UIPlaceholderTarget
{
	[SerializeField]
	private UIButton m_Button;

	private UIFFPlayPooledSound[] m_ButtonSfx;

	private void Awake()
	{
		// Falls back to a UIButton on this object; if there is none, m_ButtonSfx stays null.
		if (m_Button == null)
		{
			m_Button = GetComponent<UIButton>();
		}
		if ((bool)m_Button)
		{
			m_ButtonSfx = m_Button.GetComponents<UIFFPlayPooledSound>();
		}
	}

	public void AddOnClick(IList<EventDelegate> events)
	{
		m_Button.onClick.AddRange(events);
	}

	/// <summary>
	/// Every cached component with the trigger gets the sound; the result is true if at least one
	/// matched.
	/// </summary>
	public bool SetSfx(UIFFPlayPooledSound.Trigger trigger, string pool, string sound)
	{
		bool result = false;
		for (int i = 0; i < m_ButtonSfx.Length; i++)
		{
			if (m_ButtonSfx[i].trigger == trigger)
			{
				m_ButtonSfx[i].SetSound(pool, sound);
				result = true;
			}
		}
		return result;
	}

	public bool HasSfxTrigger(UIFFPlayPooledSound.Trigger trigger)
	{
		for (int i = 0; i < m_ButtonSfx.Length; i++)
		{
			if (m_ButtonSfx[i].trigger == trigger)
			{
				return true;
			}
		}
		return false;
	}
}
