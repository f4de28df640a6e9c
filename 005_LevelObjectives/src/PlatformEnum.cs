/// <summary>
/// Seven platforms with implicit values 0 through 6, in declared order.
/// </summary>
public enum PlatformEnum
{
	AMAZON,
	ANDROID,
	IOS,
	PC,
	WEB,
	WIN8,
	WP8
}
