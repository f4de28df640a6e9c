/// <summary>
/// User settings that hold the currency amounts RefreshCurrency shows.
/// </summary>
public static class PlayerPrefsData
{
	public const string s_userGold = "userGold";
	public const string s_userTokens = "userTokens";
	public const string s_userCrystals = "userCrystals";
}
