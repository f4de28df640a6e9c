/// <summary>
/// The obfuscator's string accessor. The strings stay hidden: each id stands for itself, so every
/// hidden string has one stable value, its id's digits.
/// </summary>
public static class jf
{
	public static string axu(int id)
	{
		return id.ToString();
	}
}
