/// <summary>
/// Texts that are formatted in code rather than looked up.
/// </summary>
public static class Localisation
{
	public static class Stats
	{
		/// <summary>
		/// The objective total; {0} is the number.
		/// </summary>
		public const string OBJECTIVE_TOTAL = "{0}";
	}
}
