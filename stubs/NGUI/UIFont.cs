// Stand-in for NGUI's UIFont: a font reference with its size, symbols and replacement; no glyphs are drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] UIFont mReplacement;
	[SerializeField] List<BMSymbol> mSymbols = new List<BMSymbol>();
	[SerializeField] Font mDynamicFont;
	[SerializeField] int mDynamicFontSize = 16;
	[SerializeField] int mDefaultSize = 16;

	public UIAtlas atlas
	{
		get { return (mReplacement != null) ? mReplacement.atlas : mAtlas; }
		set { if (mReplacement != null) mReplacement.atlas = value; else mAtlas = value; }
	}

	/// <summary>
	/// Another font this one forwards to, as NGUI's reference fonts do.
	/// </summary>

	public UIFont replacement
	{
		get { return mReplacement; }
		// This stub only turns a self reference into null, whereas NGUI also clears a replacement
		// that names this font back and marks labels using the font as changed.
		set
		{
			UIFont rep = value;
			if (rep == this) rep = null;
			mReplacement = rep;
		}
	}

	public Font dynamicFont
	{
		get { return (mReplacement != null) ? mReplacement.dynamicFont : mDynamicFont; }
		set { if (mReplacement != null) mReplacement.dynamicFont = value; else mDynamicFont = value; }
	}

	public bool isDynamic { get { return (mReplacement != null) ? mReplacement.isDynamic : (mDynamicFont != null); } }

	public int defaultSize
	{
		get
		{
			if (mReplacement != null) return mReplacement.defaultSize;
			return isDynamic ? mDynamicFontSize : mDefaultSize;
		}
		set
		{
			if (mReplacement != null) mReplacement.defaultSize = value;
			else if (isDynamic) mDynamicFontSize = value;
			else mDefaultSize = value;
		}
	}

	public List<BMSymbol> symbols { get { return (mReplacement != null) ? mReplacement.symbols : mSymbols; } }

	public bool hasSymbols { get { return (mReplacement != null) ? mReplacement.hasSymbols : (mSymbols != null && mSymbols.Count != 0); } }

	/// <summary>
	/// The symbol whose sequence starts at that offset of the text, or null.
	/// </summary>

	public BMSymbol MatchSymbol (string text, int offset, int textLength)
	{
		if (mReplacement != null) return mReplacement.MatchSymbol(text, offset, textLength);

		int count = mSymbols.Count;
		if (count == 0) return null;
		textLength -= offset;

		for (int i = 0; i < count; ++i)
		{
			BMSymbol sym = mSymbols[i];
			int symbolLength = sym.length;
			if (symbolLength == 0 || textLength < symbolLength) continue;

			bool match = true;

			for (int c = 0; c < symbolLength; ++c)
			{
				if (text[offset + c] != sym.sequence[c])
				{
					match = false;
					break;
				}
			}

			if (match && sym.Validate(atlas)) return sym;
		}
		return null;
	}
}
