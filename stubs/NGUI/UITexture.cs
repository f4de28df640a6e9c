// Stand-in for NGUI's UITexture: a widget showing a whole texture or a part of it.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[HideInInspector][SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[HideInInspector][SerializeField] Texture mTexture;
	[HideInInspector][SerializeField] Material mMat;
	[HideInInspector][SerializeField] Shader mShader;
	[HideInInspector][SerializeField] Vector4 mBorder = Vector4.zero;

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			if (mMat != null) return mMat.mainTexture;
			return null;
		}
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				MarkAsChanged();
			}
		}
	}

	public Shader shader
	{
		get { return mShader; }
		set
		{
			if (mShader != value)
			{
				mShader = value;
				MarkAsChanged();
			}
		}
	}

	public override Vector4 border
	{
		get { return mBorder; }
		set
		{
			if (mBorder != value)
			{
				mBorder = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// The part of the texture shown, in 0 to 1 texture coordinates.
	/// </summary>

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>
	/// Sizes the widget to the texture, rounded up to even pixels.
	/// </summary>

	public override void MakePixelPerfect ()
	{
		base.MakePixelPerfect();
		if (mType == Type.Tiled) return;

		Texture tex = mainTexture;
		if (tex == null) return;

		if (mType == Type.Simple || mType == Type.Filled || !hasBorder)
		{
			int w = tex.width;
			int h = tex.height;

			if ((w & 1) == 1) ++w;
			if ((h & 1) == 1) ++h;

			width = w;
			height = h;
		}
	}
}
