/// <summary>
/// Interstitial message for sub-menus that takes its ads from the MenuRewards sector; CreateMessage
/// asks MessageManager to create one under a fixed key.
/// </summary>
public class SubMenuInterstitialMessage : global::InterstitalMessage
{
	public const string MESSAGE_SPACE_NAME = "SubMenuInterstitials";

	protected override global::MiderelAdverts.AdSector GetAdSector()
	{
		return global::MiderelAdverts.AdSector.MenuRewards;
	}

	public static void CreateMessage()
	{
		global::SingletonMonoBehaviour<global::MessageScreens.MessageManager>.Instance.CreateMessage(global::jf.axu(375681439));
	}
}
