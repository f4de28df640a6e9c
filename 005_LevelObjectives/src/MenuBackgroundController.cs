/*
 * Keeps at most one menu background as a child, chosen from the prefabs by name. The parallax
 * camera is on only while a background is requested. Awake clears any existing children.
 * ShowBackground keeps a background that is already shown with the same name and otherwise
 * replaces it.
 */
using UnityEngine;
using System.Linq;

public class MenuBackgroundController : SingletonMonoBehaviour<MenuBackgroundController>
{
	[SerializeField] private GameObject[] _backgroundPrefabs;

	TweenGroupController m_CurrentTweenGroup;
	MenuBackground m_CurrentBackground;

	public override void Awake()
	{
		base.Awake();
		Generic.DestroyChildren(transform);
	}

	public void ShowBackground(string backgroundName, bool show)
	{
		// Nothing to do if the requested background is already shown
		if (show && m_CurrentBackground != null)
		{
			// Matches on the instance name, which is set to the requested name at creation because
			// Instantiate appends "(Clone)".
			if (m_CurrentBackground.gameObject.name.Equals(backgroundName))
				return;

			DestroyCurrentBackground();
		}

		UI.Instance.ParallaxCameraActive = show;

		if (show)
		{
			// The lookup is by exact prefab name, so the name must be one of _backgroundPrefabs.
			GameObject prefab = _backgroundPrefabs.FirstOrDefault(p => p.name == backgroundName);
			GameObject instance = Instantiate(prefab);
			instance.name = backgroundName;
			Generic.ObjectAttach(instance.transform, transform);
			m_CurrentTweenGroup = instance.GetComponent<TweenGroupController>();
			m_CurrentBackground = instance.GetComponent<MenuBackground>();
		}
		else
		{
			// Hiding destroys the instance rather than deactivating it, so the next show
			// instantiates it again.
			DestroyCurrentBackground();
		}
	}

	private void DestroyCurrentBackground()
	{
		if (m_CurrentBackground != null)
			Destroy(m_CurrentBackground.gameObject);

		m_CurrentTweenGroup = null;
		m_CurrentBackground = null;
	}

	public TweenGroupController GetCurrentTweenGroup()
	{
		return m_CurrentTweenGroup;
	}
}
