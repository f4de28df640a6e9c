using UnityEngine;

/// <summary>
/// The bar along the top of the menus. Screens show it when they come up and hide it when they go.
/// </summary>
public class UIStatusBar : MonoBehaviour
{
	public const string kShowGroup = "Show";

	[SerializeField]
	GameObject m_Root;

	[SerializeField]
	TweenGroupController m_TweenController;

	GameObject Root
	{
		get
		{
			return m_Root != null ? m_Root : gameObject;
		}
	}

	/// <summary>
	/// With animate, the bar plays its show tweens from the start.
	/// </summary>
	public void Show(bool animate = false)
	{
		Root.SetActive(true);
		if (animate && m_TweenController != null)
		{
			m_TweenController.Reset();
			m_TweenController.PlayTweenGroupForward(kShowGroup, true);
		}
	}

	public void Hide()
	{
		Root.SetActive(false);
	}
}
