/// <summary>
/// The save data's version, stored as a user setting.
/// </summary>
public static class Version
{
	public const string k_UserSettingName = "Version";
}
