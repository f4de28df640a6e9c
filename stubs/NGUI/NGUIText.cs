// Stand-in for NGUI's NGUIText: the settings of the label being processed, markup parsing, measuring and line wrapping; with no glyph data a character is half the font size wide (a full one from U+3000 up).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	public enum SymbolStyle
	{
		None,
		Normal,
		Colored,
	}

	static public UIFont bitmapFont;
	static public Font dynamicFont;

	static public int fontSize = 16;
	static public float fontScale = 1f;
	static public float pixelDensity = 1f;
	static public FontStyle fontStyle = FontStyle.Normal;
	static public Alignment alignment = Alignment.Left;
	static public Color tint = Color.white;

	static public int rectWidth = 1000000;
	static public int rectHeight = 1000000;
	static public int regionWidth = 1000000;
	static public int regionHeight = 1000000;
	static public int maxLines = 0;

	static public bool gradient = false;
	static public Color gradientBottom = Color.white;
	static public Color gradientTop = Color.white;

	static public bool encoding = false;
	static public float spacingX = 0f;
	static public float spacingY = 0f;
	static public bool premultiply = false;
	static public SymbolStyle symbolStyle;

	static public int finalSize = 0;
	static public float finalSpacingX = 0f;
	static public float finalLineHeight = 0f;
	static public bool useSymbols = false;

	static MethodInfo mGetWrapStyle;
	static bool mWrapStylesLooked = false;

	/// <summary>
	/// Works out the final sizes from the settings above.
	/// </summary>

	static public void Update () { Update(true); }

	static public void Update (bool request)
	{
		finalSize = Mathf.RoundToInt(fontSize / pixelDensity);
		finalSpacingX = spacingX * fontScale;
		finalLineHeight = (fontSize + spacingY) * fontScale;
		useSymbols = (bitmapFont != null && bitmapFont.hasSymbols) && encoding && symbolStyle != SymbolStyle.None;
	}

	/// <summary>
	/// The symbol of the bitmap font that starts at that index, or null.
	/// </summary>

	static public BMSymbol GetSymbol (string text, int index, int textLength)
	{
		return (bitmapFont != null) ? bitmapFont.MatchSymbol(text, index, textLength) : null;
	}

	/// <summary>
	/// How far the character moves the pen; zero for characters that draw nothing.
	/// </summary>

	static public float GetGlyphWidth (int ch, int prev)
	{
		if (ch < ' ' || ch == 0xFEFF || ch == 0x200B) return 0f;
		float w = (ch > 12287) ? fontSize : fontSize * 0.5f;
		return w * fontScale;
	}

	static bool IsHex (char ch)
	{
		return (ch >= '0' && ch <= '9') || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
	}

	/// <summary>
	/// Moves the index past an NGUI markup tag starting there ([b], [-], [RRGGBB], [url=..] and the like). False when there is none.
	/// </summary>

	static public bool ParseSymbol (string text, ref int index)
	{
		int length = text.Length;

		if (index + 3 > length || text[index] != '[') return false;

		if (text[index + 2] == ']')
		{
			if (text[index + 1] == '-')
			{
				index += 3;
				return true;
			}

			switch (text.Substring(index, 3))
			{
				case "[b]":
				case "[i]":
				case "[u]":
				case "[s]":
				case "[c]":
					index += 3;
					return true;
			}
		}

		if (index + 4 > length) return false;

		if (text[index + 3] == ']')
		{
			switch (text.Substring(index, 4))
			{
				case "[/b]":
				case "[/i]":
				case "[/u]":
				case "[/s]":
				case "[/c]":
					index += 4;
					return true;
			}

			if (IsHex(text[index + 1]) && IsHex(text[index + 2]))
			{
				index += 4;
				return true;
			}
		}

		if (index + 5 > length) return false;

		if (text[index + 4] == ']')
		{
			string sub5 = text.Substring(index, 5);

			if (sub5 == "[sub]" || sub5 == "[sup]")
			{
				index += 5;
				return true;
			}
		}

		if (index + 6 > length) return false;

		if (text[index + 5] == ']')
		{
			string sub6 = text.Substring(index, 6);

			if (sub6 == "[/sub]" || sub6 == "[/sup]" || sub6 == "[/url]")
			{
				index += 6;
				return true;
			}
		}

		if (text[index + 1] == 'u' && text[index + 2] == 'r' && text[index + 3] == 'l' && text[index + 4] == '=')
		{
			int closingBracket = text.IndexOf(']', index + 4);
			index = (closingBracket != -1) ? closingBracket + 1 : text.Length;
			return true;
		}

		if (index + 8 > length) return false;

		if (text[index + 7] == ']')
		{
			for (int i = 1; i < 7; ++i) if (!IsHex(text[index + i])) return false;
			index += 8;
			return true;
		}

		if (index + 10 > length) return false;

		if (text[index + 9] == ']')
		{
			for (int i = 1; i < 9; ++i) if (!IsHex(text[index + i])) return false;
			index += 10;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The text without its markup tags.
	/// </summary>

	static public string StripSymbols (string text)
	{
		if (text != null)
		{
			for (int i = 0, imax = text.Length; i < imax; )
			{
				char c = text[i];

				if (c == '[')
				{
					int retVal = i;

					if (ParseSymbol(text, ref retVal))
					{
						text = text.Remove(i, retVal - i);
						imax = text.Length;
						continue;
					}
				}
				++i;
			}
		}
		return text;
	}

	/// <summary>
	/// Width of the widest line and height of all lines of the text.
	/// </summary>

	static public Vector2 CalculatePrintedSize (string text)
	{
		Vector2 v = Vector2.zero;

		if (!string.IsNullOrEmpty(text))
		{
			if (encoding) text = StripSymbols(text);

			int prev = 0;
			float x = 0f;
			float y = 0f;
			float maxX = 0f;
			int textLength = text.Length;

			for (int i = 0; i < textLength; ++i)
			{
				char ch = text[i];

				if (ch == '\n')
				{
					if (x > maxX) maxX = x;
					x = 0f;
					y += finalLineHeight;
					prev = 0;
					continue;
				}

				if (ch < ' ')
				{
					prev = 0;
					continue;
				}

				BMSymbol symbol = useSymbols ? GetSymbol(text, i, textLength) : null;

				if (symbol == null)
				{
					float w = GetGlyphWidth(ch, prev);

					if (w != 0f)
					{
						x += w + finalSpacingX;
						prev = ch;
					}
				}
				else
				{
					x += finalSpacingX + symbol.advance * fontScale;
					i += symbol.sequence.Length - 1;
					prev = 0;
				}
			}

			v.x = ((x > maxX) ? x - finalSpacingX : maxX);
			v.y = (y + finalLineHeight);
		}
		return v;
	}

	static bool IsSpace (int ch) { return (ch == ' ' || ch == 0x200a || ch == 0x200b || ch == '\u2009'); }

	static void EndLine (ref StringBuilder s)
	{
		int i = s.Length - 1;
		if (i > 0 && IsSpace(s[i])) s[i] = '\n';
		else s.Append('\n');
	}

	static void ReplaceSpaceWithNewline (ref StringBuilder s)
	{
		int i = s.Length - 1;
		if (i > 0 && IsSpace(s[i])) s[i] = '\n';
	}

	/// <summary>
	/// Wraps the text with the named style of the game's wrap style registry (NGUIWrapStyleExtension),
	/// or with the default wrapping when there is no such registry.
	/// </summary>

	static public bool WrapText (string text, out string finalText, int maxLineCount, string wrapStyle, bool keepCharCount)
	{
		if (!mWrapStylesLooked)
		{
			mWrapStylesLooked = true;

			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType("NGUIWrapStyleExtension", false);

				if (t != null)
				{
					mGetWrapStyle = t.GetMethod("GetTextWrapStyle", BindingFlags.Public | BindingFlags.Static);
					break;
				}
			}
		}

		if (mGetWrapStyle != null)
		{
			try
			{
				object style = mGetWrapStyle.Invoke(null, new object[] { wrapStyle });

				if (style != null)
				{
					object[] args = new object[] { text, null, maxLineCount, encoding, keepCharCount, false };
					bool fits = (bool)style.GetType().GetMethod("WrapText").Invoke(style, args);
					finalText = (string)args[1];
					return fits;
				}
			}
			catch (TargetInvocationException ex)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException ?? ex).Throw();
			}
		}
		return WrapTextDefault(text, out finalText, maxLineCount, encoding, keepCharCount);
	}

	/// <summary>
	/// NGUI's own wrapping: breaks the text into lines that fit regionWidth, at most maxLineCount of
	/// them (0 for no limit) and as many as fit regionHeight. Markup is skipped when encoding is set.
	/// keepCharCount turns a breaking space into the newline instead of adding one; linesReturnRaw
	/// keeps the breaking space at the end of its line. Returns whether the whole text fits.
	/// </summary>

	static public bool WrapTextDefault (string text, out string finalText, int maxLineCount, bool encoding, bool keepCharCount, bool linesReturnRaw = false)
	{
		if (regionWidth < 1 || regionHeight < 1 || finalLineHeight < 1f)
		{
			finalText = "";
			return false;
		}

		float height = (maxLineCount > 0) ? Mathf.Min(regionHeight, finalLineHeight * maxLineCount) : regionHeight;
		int lineLimit = (maxLineCount > 0) ? maxLineCount : 1000000;
		lineLimit = Mathf.FloorToInt(Mathf.Min(lineLimit, height / finalLineHeight) + 0.01f);

		if (lineLimit == 0)
		{
			finalText = "";
			return false;
		}

		if (string.IsNullOrEmpty(text)) text = " ";

		StringBuilder sb = new StringBuilder();
		int textLength = text.Length;
		float remainingWidth = regionWidth;
		int start = 0;
		int offset = 0;
		int lineCount = 1;
		int prev = 0;
		bool lineIsEmpty = true;
		bool fits = true;
		bool eastern = false;

		for (; offset < textLength; ++offset)
		{
			char ch = text[offset];
			if (ch > 12287) eastern = true;

			if (ch == '\n')
			{
				if (lineCount == lineLimit) break;
				remainingWidth = regionWidth;

				if (start < offset) sb.Append(text.Substring(start, offset - start + 1));
				else sb.Append(ch);

				lineIsEmpty = true;
				++lineCount;
				start = offset + 1;
				prev = 0;
				continue;
			}

			if (encoding && ParseSymbol(text, ref offset))
			{
				--offset;
				continue;
			}

			BMSymbol symbol = useSymbols ? GetSymbol(text, offset, textLength) : null;

			float glyphWidth;

			if (symbol == null)
			{
				float w = GetGlyphWidth(ch, prev);
				if (w == 0f) continue;
				glyphWidth = finalSpacingX + w;
			}
			else glyphWidth = finalSpacingX + symbol.advance * fontScale;

			remainingWidth -= glyphWidth;

			// The end of a word: the word and its space go into the result
			if (IsSpace(ch) && !eastern && start < offset)
			{
				int end = offset - start + 1;

				if (lineCount == lineLimit && remainingWidth <= 0f && offset < textLength)
				{
					char cho = text[offset];
					if (cho < ' ' || IsSpace(cho)) --end;
				}

				sb.Append(text.Substring(start, end));
				lineIsEmpty = false;
				start = offset + 1;
				prev = ch;
			}

			if (Mathf.RoundToInt(remainingWidth) < 0)
			{
				if (lineIsEmpty || lineCount == lineLimit)
				{
					// The first word of the line doesn't fit: it is cut where the line ends
					sb.Append(text.Substring(start, Mathf.Max(0, offset - start)));
					bool space = IsSpace(ch);
					if (!space && !eastern) fits = false;

					if (lineCount++ == lineLimit)
					{
						start = offset;
						break;
					}

					if (keepCharCount) ReplaceSpaceWithNewline(ref sb);
					else if (linesReturnRaw) sb.Append('\n');
					else EndLine(ref sb);

					lineIsEmpty = true;

					if (space)
					{
						start = offset + 1;
						remainingWidth = regionWidth;
					}
					else
					{
						start = offset;
						remainingWidth = regionWidth - glyphWidth;
					}
					prev = 0;
				}
				else
				{
					// The word goes onto the next line
					lineIsEmpty = true;
					remainingWidth = regionWidth;
					offset = start - 1;
					prev = 0;

					if (lineCount++ == lineLimit) break;

					if (keepCharCount) ReplaceSpaceWithNewline(ref sb);
					else if (linesReturnRaw) sb.Append('\n');
					else EndLine(ref sb);
					continue;
				}
			}
			else prev = ch;
		}

		if (start < offset) sb.Append(text.Substring(start, offset - start));
		finalText = sb.ToString();
		return fits && ((offset == textLength) || (lineCount <= Mathf.Min(lineLimit, maxLineCount)));
	}
}
