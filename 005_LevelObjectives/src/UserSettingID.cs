/// <summary>
/// User setting names of the game's counters and time stamps.
/// </summary>
public static class UserSettingID
{
	/// <summary>
	/// The value is the setting's name. Changing a value leaves anything saved under the old name
	/// out of reach through this constant.
	/// </summary>
	public const string App_FirstUTCStartMillis = "App_FirstUTCStartMillis";
	public const string BuckPack_PurchasedBefore = "BuckPack_PurchasedBefore";
	public const string CardLoadoutController_LoadoutEmptySlotCount = "CardLoadoutController_LoadoutEmptySlotCount";
	public const string KudosSpender_KudosSpent = "KudosSpender_KudosSpent";
	public const string LastDisplayedRankings = "LastDisplayedRankings";
	public const string LeaderboardEntries_Count = "LeaderboardEntries_Count";
	public const string LevelManager_LevelCount = "LevelManager_LevelCount";
	public const string Runcount_Current = "Runcount_Current";
	public const string Runcount_SinceXPLevel = "Runcount_SinceXPLevel";
	public const string SparkSpender_SparksSpent = "SparkSpender_SparksSpent";
	public const string XPLevel_LastUTCMillis = "XPLevel_LastUTCMillis";
}
