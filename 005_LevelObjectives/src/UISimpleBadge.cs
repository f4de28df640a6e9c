using UnityEngine;

/// <summary>
/// A badge with a number on it. The owner decides when the badge itself is shown.
/// </summary>
public class UISimpleBadge : MonoBehaviour
{
	[SerializeField]
	UILabel m_CountLabel;

	int m_Count;

	public int Count
	{
		get
		{
			return m_Count;
		}
		set
		{
			m_Count = value;
			if (m_CountLabel != null)
			{
				m_CountLabel.text = m_Count.ToString();
			}
		}
	}
}
