using UnityEngine;

/// <summary>
/// A notification banner that DisplayNotifications creates from a prefab.
/// </summary>
public class UIBanner : MonoBehaviour
{
	/// <summary>
	/// The animation a banner starts with.
	/// </summary>
	public enum BannerInitState
	{
		ANIM_SHOW
	}

	/// <summary>
	/// A plain banner has no animation: it is simply shown.
	/// </summary>
	public virtual void PlayAnimation(BannerInitState initState)
	{
		gameObject.SetActive(true);
	}
}
