// Stand-in for NGUI's BMSymbol: a character sequence a font shows as an atlas sprite.
using UnityEngine;

[System.Serializable]
public class BMSymbol
{
	public string sequence;
	public string spriteName;

	[System.NonSerialized] UISpriteData mSprite = null;
	[System.NonSerialized] bool mIsValid = false;
	[System.NonSerialized] int mLength = 0;
	[System.NonSerialized] int mOffsetX = 0;
	[System.NonSerialized] int mOffsetY = 0;
	[System.NonSerialized] int mWidth = 0;
	[System.NonSerialized] int mHeight = 0;
	[System.NonSerialized] int mAdvance = 0;

	public int length { get { if (mLength == 0) mLength = sequence.Length; return mLength; } }
	public int offsetX { get { return mOffsetX; } }
	public int offsetY { get { return mOffsetY; } }
	public int width { get { return mWidth; } }
	public int height { get { return mHeight; } }
	public int advance { get { return mAdvance; } }

	/// <summary>
	/// Reads the sprite's size from the atlas. False when the atlas has no sprite of that name.
	/// </summary>

	public bool Validate (UIAtlas atlas)
	{
		if (atlas == null) return false;

		if (!mIsValid)
		{
			if (string.IsNullOrEmpty(spriteName)) return false;
			mSprite = atlas.GetSprite(spriteName);

			if (mSprite != null)
			{
				mOffsetX = mSprite.paddingLeft;
				mOffsetY = mSprite.paddingTop;
				mWidth = mSprite.width;
				mHeight = mSprite.height;
				mAdvance = mSprite.width + (mSprite.paddingLeft + mSprite.paddingRight);
				mIsValid = true;
			}
		}
		return (mSprite != null);
	}
}
