/// <summary>
/// A way of wrapping label text, registered under its name by NGUIWrapStyleExtension.
/// </summary>
public interface ITextWrapStyle
{
	string name { get; }

	bool WrapText(string text, out string finalText, int width, bool encoding, bool keepCharCount, bool linesReturnRaw = false);
}
