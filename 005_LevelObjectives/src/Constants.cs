public static class Constants
{
	/// <summary>
	/// Panel of the pause screen.
	/// </summary>
	public const string pause_menu_screen = "pause_menu_screen";

	/// <summary>
	/// Graph API path that follows a user id to ask for that user's picture.
	/// </summary>
	public const string GraphPathPictureExtension = "/picture";

	/// <summary>
	/// User settings that hold the Sparks and Kudos balances. They are the currency cards' names,
	/// which is what CardManager.GetCurrencyPrefsKey and StoreManager use.
	/// </summary>
	public static readonly string kCurrencyKey_Sparks = jf.axu(375759943);
	public static readonly string kCurrencyKey_Kudos = jf.axu(375729622);
}
