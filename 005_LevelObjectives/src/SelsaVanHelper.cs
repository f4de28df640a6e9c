/// <summary>
/// Log shortcuts that write to MoonBug.
/// </summary>
public static class SelsaVanHelper
{
	public static void Log(string message)
	{
		MoonBug.Log(message, false);
	}

	public static void LogError(string message)
	{
		MoonBug.LogError(message, false);
	}
}
