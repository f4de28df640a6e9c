using UnityEngine;

/// <summary>
/// Sits on an entry of a grid and names the component that controls what the entry shows.
/// </summary>
public class UIGridFiller : MonoBehaviour
{
	[SerializeField]
	MonoBehaviour m_ControllingChild;

	public MonoBehaviour ControllingChild
	{
		get
		{
			return m_ControllingChild;
		}
	}
}
