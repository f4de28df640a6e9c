/// <summary>
/// Hidden strings by id. As with jf.axu, each one's value is its own id's digits.
/// </summary>
public static class ScrambledStrings
{
	public static string S_375764803
	{
		get { return jf.axu(375764803); }
	}
}
