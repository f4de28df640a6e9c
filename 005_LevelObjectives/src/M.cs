/// <summary>
/// Marks a string the obfuscator may encrypt; the text is returned as it is.
/// </summary>
public static class M
{
	public static string E(string text)
	{
		return text;
	}
}
