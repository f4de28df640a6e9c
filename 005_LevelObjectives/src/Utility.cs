/// <summary>
/// Names shared by the game's trigger objects.
/// </summary>
public static class Utility
{
	/// <summary>
	/// The tag of event trigger objects, the same one the debug console validates against.
	/// </summary>
	public const string TagEvent = MoonBug.kTagEvent;
}
