/// <summary>
/// Rich text colours for log messages.
/// </summary>
public static class Colours
{
	public const string kReallyGiantGiraffeOrange = "orange";
}
