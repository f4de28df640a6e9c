/// <summary>
/// User setting keys of the live title.
/// </summary>
public static class LiveTitleSettings
{
	public const string ST_OWNED_SCORE_MULTIPLIER = "ST_OWNED_SCORE_MULTIPLIER";
}
