/*
 * Tweens the color of one target, picked once by Cache. The order is a UIWidget, then a
 * SpriteRenderer, then a renderer's material, then a Light, and finally a UIWidget found through
 * GetComponentInChildren. Each step returns early, so only one target reference is ever set. The
 * value getter and setter then route to that single target. Begin starts from the current color,
 * and the context menu entries copy values between the live color and the from and to fields in
 * the editor.
 */
using System;
using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Color")]
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	bool mCached = false;
	UIWidget mWidget;
    Material mMat;
    Light mLight;
    SpriteRenderer m_RendererSprite;

    void Cache ()
	{
		mCached = true;
		mWidget = GetComponent<UIWidget>();
        if (mWidget != null) return;

        m_RendererSprite = GetComponent<SpriteRenderer>();
        if (m_RendererSprite != null ) 
            return;

        Renderer ren = GetComponent<Renderer>();
        if ( ren != null )
        {
            mMat = ren.material;
            return;
        }

        // The child widget search runs only when there is no Light. A light always wins over child
        // widgets.
        mLight = GetComponent<Light>();
        if ( mLight == null)
            mWidget = GetComponentInChildren<UIWidget>();
	}

	[Obsolete("Use 'value' instead")]
	public Color color { get { return this.value; } set { this.value = value; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Color value
	{
		get
		{
			if (!mCached) Cache();
            if (mWidget != null)
                return mWidget.color;

            if (mMat != null)
                return mMat.color;

            if ( m_RendererSprite != null )
                return m_RendererSprite.color;

            if (mLight != null)
                return mLight.color;

            // Black is returned only when Cache found no target. In that case writes are ignored.
            return Color.black;
		}
		set
		{
			if (!mCached) Cache();
            
            if (mWidget != null)
            {
                mWidget.color = value;
                
            }
            else if ( mMat != null )
            {
                mMat.color = value;
                
            }
            else if ( m_RendererSprite != null )
            {
                m_RendererSprite.color = value;
            }
            else if (mLight != null)
            {
                mLight.color = value;
                // The light switches off when the channel sum is 0.01 or less. For example,
                // (0.003, 0.003, 0.003) sums to 0.009 and disables the light, while (0.004, 0.004,
                // 0.004) sums to 0.012 and keeps it lit. Fading to black therefore ends with the
                // light disabled.
                mLight.enabled = value.r + value.g + value.b > 0.01f;
            }

		}
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenColor Begin (GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration, 0f);
		comp.from = comp.value;
		comp.to = color;

		// A zero or negative duration jumps straight to the target color and disables the tweener.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue () { from = value; }

	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue () { to = value; }

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart () { value = from; }

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd () { value = to; }
}
