// Stand-in for NGUI's UILabel: a widget holding text, its font settings and the wrapped text it would print; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[HideInInspector][SerializeField] Font mTrueTypeFont;
	[HideInInspector][SerializeField] UIFont mFont;
	[Multiline(6)]
	[HideInInspector][SerializeField] string mText = "";
	[HideInInspector][SerializeField] int mFontSize = 16;
	[HideInInspector][SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[HideInInspector][SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[HideInInspector][SerializeField] bool mEncoding = true;
	[HideInInspector][SerializeField] int mMaxLineCount = 0;
	[HideInInspector][SerializeField] Effect mEffectStyle = Effect.None;
	[HideInInspector][SerializeField] Color mEffectColor = Color.black;
	[HideInInspector][SerializeField] NGUIText.SymbolStyle mSymbols = NGUIText.SymbolStyle.Normal;
	[HideInInspector][SerializeField] Vector2 mEffectDistance = Vector2.one;
	[HideInInspector][SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[HideInInspector][SerializeField] bool mApplyGradient = false;
	[HideInInspector][SerializeField] Color mGradientTop = Color.white;
	[HideInInspector][SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[HideInInspector][SerializeField] int mSpacingX = 0;
	[HideInInspector][SerializeField] int mSpacingY = 0;
	[HideInInspector][SerializeField] string mWrapStyle = "Default";

	[System.NonSerialized] bool mShouldBeProcessed = true;
	[System.NonSerialized] string mProcessedText = null;
	[System.NonSerialized] Vector2 mCalculatedSize = Vector2.zero;
	[System.NonSerialized] float mScale = 1f;
	[System.NonSerialized] int mLastWidth = 0;
	[System.NonSerialized] int mLastHeight = 0;

	bool shouldBeProcessed
	{
		get
		{
			if (mLastWidth != mWidth || mLastHeight != mHeight) mShouldBeProcessed = true;
			return mShouldBeProcessed;
		}
	}

	/// <summary>
	/// The text as set, markup included.
	/// </summary>

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;

			if (string.IsNullOrEmpty(value))
			{
				if (!string.IsNullOrEmpty(mText))
				{
					mText = "";
					MarkAsChanged();
					ProcessAndRequest();
				}
			}
			else if (mText != value)
			{
				mText = value;
				MarkAsChanged();
				ProcessAndRequest();
			}

			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				mTrueTypeFont = null;
				MarkAsChanged();
			}
		}
	}

	public Font trueTypeFont
	{
		get
		{
			if (mTrueTypeFont != null) return mTrueTypeFont;
			return (mFont != null ? mFont.dynamicFont : null);
		}
		set
		{
			if (mTrueTypeFont != value)
			{
				mTrueTypeFont = value;
				mFont = null;
				MarkAsChanged();
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);

			if (mFontSize != value)
			{
				mFontSize = value;
				MarkAsChanged();
				ProcessAndRequest();
			}
		}
	}

	public FontStyle fontStyle
	{
		get { return mFontStyle; }
		set
		{
			if (mFontStyle != value)
			{
				mFontStyle = value;
				MarkAsChanged();
				ProcessAndRequest();
			}
		}
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set
		{
			if (mAlignment != value)
			{
				mAlignment = value;
				MarkAsChanged();
			}
		}
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set
		{
			if (mApplyGradient != value)
			{
				mApplyGradient = value;
				MarkAsChanged();
			}
		}
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set
		{
			if (mGradientTop != value)
			{
				mGradientTop = value;
				if (mApplyGradient) MarkAsChanged();
			}
		}
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set
		{
			if (mGradientBottom != value)
			{
				mGradientBottom = value;
				if (mApplyGradient) MarkAsChanged();
			}
		}
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set
		{
			if (mSpacingX != value)
			{
				mSpacingX = value;
				MarkAsChanged();
			}
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			if (mSpacingY != value)
			{
				mSpacingY = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// Whether [markup] in the text is read as markup.
	/// </summary>

	public bool supportEncoding
	{
		get { return mEncoding; }
		set
		{
			if (mEncoding != value)
			{
				mEncoding = value;
				MarkAsChanged();
			}
		}
	}

	public NGUIText.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set
		{
			if (mSymbols != value)
			{
				mSymbols = value;
				MarkAsChanged();
			}
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow != value)
			{
				mOverflow = value;
				MarkAsChanged();
			}
		}
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set
		{
			if ((mMaxLineCount != 1) != value)
			{
				mMaxLineCount = (value ? 0 : 1);
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// The most lines the text may take, 0 for no limit.
	/// </summary>

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set
		{
			if (mMaxLineCount != value)
			{
				mMaxLineCount = Mathf.Max(value, 0);
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// The name of the wrap style the text is wrapped with; "Default" is NGUI's own wrapping.
	/// </summary>

	public string wrapStyle
	{
		get { return mWrapStyle; }
		set
		{
			if (mWrapStyle != value)
			{
				mWrapStyle = value;
				MarkAsChanged();
			}
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set
		{
			if (mEffectStyle != value)
			{
				mEffectStyle = value;
				MarkAsChanged();
			}
		}
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			if (mEffectColor != value)
			{
				mEffectColor = value;
				if (mEffectStyle != Effect.None) MarkAsChanged();
			}
		}
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set
		{
			if (mEffectDistance != value)
			{
				mEffectDistance = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// The text as it would be printed: wrapped to the label's size, shrunk or cut as the overflow method says.
	/// </summary>

	public string processedText
	{
		get
		{
			if (shouldBeProcessed) ProcessText();
			return mProcessedText;
		}
	}

	public Vector2 printedSize
	{
		get
		{
			if (shouldBeProcessed) ProcessText();
			return mCalculatedSize;
		}
	}

	public override Vector2 localSize
	{
		get
		{
			if (shouldBeProcessed) ProcessText();
			return base.localSize;
		}
	}

	public override void MarkAsChanged ()
	{
		mShouldBeProcessed = true;
		base.MarkAsChanged();
	}

	void ProcessAndRequest ()
	{
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
	}

	/// <summary>
	/// Fills NGUIText's settings from this label.
	/// </summary>

	public void UpdateNGUIText ()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.fontStyle = mFontStyle;
		NGUIText.rectWidth = mWidth;
		NGUIText.rectHeight = mHeight;
		NGUIText.regionWidth = mWidth;
		NGUIText.regionHeight = mHeight;
		NGUIText.gradient = mApplyGradient;
		NGUIText.gradientTop = mGradientTop;
		NGUIText.gradientBottom = mGradientBottom;
		NGUIText.encoding = mEncoding;
		NGUIText.symbolStyle = mSymbols;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		NGUIText.fontScale = mScale;
		NGUIText.bitmapFont = mFont;
		NGUIText.dynamicFont = trueTypeFont;
		// Automatic always becomes Left here; NGUI picks left, right or centre from the widget's
		// pivot.
		NGUIText.alignment = (mAlignment == NGUIText.Alignment.Automatic) ? NGUIText.Alignment.Left : mAlignment;
		NGUIText.tint = mColor;
		NGUIText.Update();
	}

	/// <summary>
	/// Wraps the text to the label's size. A shrinking label scales its text down until it fits;
	/// a resizing one takes the printed size.
	/// </summary>

	public void ProcessText ()
	{
		mShouldBeProcessed = false;
		mScale = 1f;
		UpdateNGUIText();

		if (mOverflow == Overflow.ResizeFreely)
		{
			NGUIText.rectWidth = 1000000;
			NGUIText.regionWidth = 1000000;
		}

		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
		{
			NGUIText.rectHeight = 1000000;
			NGUIText.regionHeight = 1000000;
		}

		if (string.IsNullOrEmpty(mText) || mFontSize <= 0)
		{
			mProcessedText = "";
			mCalculatedSize = Vector2.zero;
		}
		else
		{
			for (int ps = mFontSize; ps > 0; --ps)
			{
				mScale = (float)ps / mFontSize;
				NGUIText.fontScale = mScale;
				NGUIText.Update();

				bool fits = NGUIText.WrapText(mText, out mProcessedText, mMaxLineCount, mWrapStyle, false);

				if (mOverflow == Overflow.ShrinkContent && !fits && ps > 1) continue;

				mCalculatedSize = NGUIText.CalculatePrintedSize(mProcessedText);

				if (mOverflow == Overflow.ResizeFreely)
				{
					int w = Mathf.Max(minWidth, Mathf.RoundToInt(mCalculatedSize.x));
					int h = Mathf.Max(minHeight, Mathf.RoundToInt(mCalculatedSize.y));

					if (mWidth != w || mHeight != h)
					{
						mWidth = w;
						mHeight = h;
						if (onChange != null) onChange();
					}
				}
				else if (mOverflow == Overflow.ResizeHeight)
				{
					int h = Mathf.Max(minHeight, Mathf.RoundToInt(mCalculatedSize.y));

					if (mHeight != h)
					{
						mHeight = h;
						if (onChange != null) onChange();
					}
				}
				break;
			}
		}

		mLastWidth = mWidth;
		mLastHeight = mHeight;
	}

	/// <summary>
	/// Sizes a resizing label to its printed text.
	/// </summary>

	public override void MakePixelPerfect ()
	{
		base.MakePixelPerfect();
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
	}
}
