/// <summary>
/// Text already looked up in the localisation table.
/// </summary>
public struct LocalisableString
{
	private string m_Text;

	public LocalisableString(string text)
	{
		m_Text = text;
	}

	public static implicit operator LocalisableString(string text)
	{
		return new LocalisableString(text);
	}

	public override string ToString()
	{
		return m_Text;
	}
}
