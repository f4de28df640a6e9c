// Stand-in for NGUI's UIAtlas: a named list of sprite rectangles; the texture is never drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] float mPixelSize = 1f;
	[SerializeField] UIAtlas mReplacement;

	public Material spriteMaterial
	{
		get { return (mReplacement != null) ? mReplacement.spriteMaterial : material; }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public List<UISpriteData> spriteList
	{
		get { return (mReplacement != null) ? mReplacement.spriteList : mSprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value; }
	}

	public float pixelSize
	{
		get { return (mReplacement != null) ? mReplacement.pixelSize : mPixelSize; }
		set { if (mReplacement != null) mReplacement.pixelSize = value; else mPixelSize = Mathf.Clamp(value, 0.25f, 4f); }
	}

	/// <summary>
	/// Another atlas this one forwards to, as NGUI's reference atlases do.
	/// </summary>

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}

	/// <summary>
	/// The sprite of that name, or null.
	/// </summary>

	public UISpriteData GetSprite (string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);

		if (!string.IsNullOrEmpty(name))
		{
			for (int i = 0, imax = mSprites.Count; i < imax; ++i)
			{
				UISpriteData s = mSprites[i];
				if (s != null && s.name == name) return s;
			}
		}
		return null;
	}
}
