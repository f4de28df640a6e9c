using UnityEngine;

/// <summary>
/// Shows a badge object while its counter is above zero. Subclasses put the counter on the badge.
/// </summary>
public class FFBadgeHandlerBase : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_BadgeGameObject;

	int m_Counter;

	/// <summary>
	/// The badge is shown or hidden again for the last counter when this object comes back.
	/// </summary>
	public virtual void OnEnable()
	{
		RefreshBadge();
	}

	public virtual void UpdateCounterText(int counter)
	{
		m_Counter = counter;
		RefreshBadge();
	}

	void RefreshBadge()
	{
		if (m_BadgeGameObject != null)
		{
			m_BadgeGameObject.SetActive(m_Counter > 0);
		}
	}
}
