/// <summary>
/// Names used around the loading screen.
/// </summary>
public static class LoadingScreenState
{
	/// <summary>
	/// The music played during a run.
	/// </summary>
	public const string InGameMusicID = "InGameMusicID";
}
