using UnityEngine;

/// <summary>
/// Creates notification banners over the UI.
/// </summary>
public class DisplayNotifications : SingletonMonoBehaviour<DisplayNotifications>
{
	/// <summary>
	/// Banner prefab for a bonus objective.
	/// </summary>
	public UIBanner m_BonusObjective;

	/// <summary>
	/// Creates a banner from the prefab under parent, placed where anchor is and named
	/// notificationName. The caller plays it.
	/// </summary>
	public UIBanner CreateNotification(string notificationName, Transform anchor, Transform parent, UIBanner prefab)
	{
		UIBanner banner = Instantiate(prefab);
		banner.name = notificationName;
		Generic.ObjectAttach(banner.transform, parent);
		banner.transform.position = anchor.position;
		return banner;
	}
}
