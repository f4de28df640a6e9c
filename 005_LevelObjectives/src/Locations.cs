public static class Locations
{
	/// <summary>
	/// Prefix of the widget names that the UI registers for lookup by name.
	/// </summary>
	public const string IGNORE_PREFIX = "IGNORE_PREFIX";
}
