/*
 * Fades one target's alpha. On first use it picks the target as a UIRect, a SpriteRenderer, a
 * renderer's material, or a UIRect found through GetComponentInChildren. The value property reads
 * and writes whichever one was found, and each tween update writes a lerp between from and to into
 * it.
 */
using System;
using UnityEngine;

/// <summary>
/// Tween the object's alpha.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Alpha")]
public class TweenAlpha : UITweener
{
	[Range(0f, 1f)]
	public float from = 1f;
	[Range(0f, 1f)]
	public float to = 1f;

	/// <summary>
	/// Set once by Cache and never cleared, so components added after the first read or write are
	/// not picked up.
	/// </summary>
	bool mCached = false;
	UIRect mRect;
    Material mMat;
    SpriteRenderer m_RendererSprite;

    [System.Obsolete("Use 'value' instead")]
	public float alpha { get { return this.value; } set { this.value = value; } }

	void Cache ()
	{
		mCached = true;
		mRect = GetComponent<UIRect>();
        m_RendererSprite = GetComponent<SpriteRenderer>();

        if ( mRect == null && m_RendererSprite == null )
        {
            // Only reached when there is neither a UIRect nor a SpriteRenderer. Renderer.material
            // gives this renderer its own material instance, so the fade does not touch other
            // objects that share the asset.
            Renderer ren = GetComponent<Renderer>();
            if ( ren != null )
            {
                mMat = ren.material;
            }

            // A renderer without a material, or no renderer at all, falls back to searching the
            // children for a UIRect.
            if ( mMat == null )
            {
                mRect = this.GetComponentInChildren<UIRect>();
            }
        }
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public float value
	{
		get
		{
			if (!mCached) Cache();
			if (mRect != null) return mRect.alpha;
            if ( m_RendererSprite != null )
            {
                var color = m_RendererSprite.color;
                return color.a;
            }
			// With no target found, reads report fully opaque (1) and writes do nothing.
			return ( mMat != null ? mMat.color.a : 1f);
		}
		set
		{
			if (!mCached) Cache();
			if ( mRect != null )
			{
				mRect.alpha = value;
			}
            else if ( m_RendererSprite != null )
            {
                var color = m_RendererSprite.color;
                color.a = value;
                m_RendererSprite.color = color;
            }
            else if ( mMat != null )
            {
                Color col = mMat.color;
                col.a = value;
                mMat.color = col;
            }
		}
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenAlpha Begin (GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration, delay);
		comp.from = comp.value;
		comp.to = alpha;

		// A zero or negative duration applies the end value at once and disables the tweener. For
		// example, Begin(go, 0, 0.5f) on an opaque widget sets its alpha to 0.5 immediately.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	/// <summary>
	/// Set the 'from' value to the current one.
	/// </summary>
	public override void SetStartToCurrentValue () { from = value; }

	/// <summary>
	/// Set the 'to' value to the current one.
	/// </summary>
	public override void SetEndToCurrentValue () { to = value; }
}
