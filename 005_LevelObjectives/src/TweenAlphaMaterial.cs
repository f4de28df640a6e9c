using System;
using UnityEngine;

/// <summary>
/// Tween the object's alpha.
/// </summary>

[AddComponentMenu( "NGUI/Tween/Tween Alpha Materail")]
public class TweenAlphaMaterial : UITweener
{
    [Range( 0f, 1f )]
    public float from = 1f;
    [Range(0f, 1f)]
    public float to = 1f;

    bool mCached = false;

    // explicit reference to the material
    public Material m_Material;

    /// <summary>
    /// Nothing to look up here; the material comes only from m_Material.
    /// </summary>
    void Cache()
    {
        mCached = true;
    }

    /// <summary>
    /// Tween's current value.
    /// </summary>

    public float value
    {
        get
        {
            if ( !mCached ) Cache();
            // Writes go to the assigned Material object itself, so every renderer using that
            // object fades together. With none assigned the value reads 1 and writes are ignored.
            return ( m_Material != null ? m_Material.color.a : 1f );
        }
        set
        {
            if ( !mCached ) Cache();
            if ( m_Material != null )
            {
                Color col = m_Material.color;
                col.a = value;
                m_Material.color = col;
            }
        }
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    protected override void OnUpdate( float factor, bool isFinished ) { value = Mathf.Lerp( from, to, factor ); }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public TweenAlphaMaterial Begin( GameObject go, float duration, float alpha )
    {
        // Unlike TweenAlpha.Begin this takes no delay, so the tween always starts at once.
        TweenAlphaMaterial comp = UITweener.Begin<TweenAlphaMaterial>( go, duration, 0f );
        comp.from = comp.value;
        comp.to = alpha;

        if ( duration <= 0f )
        {
            comp.Sample( 1f, true );
            comp.enabled = false;
        }
        return comp;
    }

    /// <summary>
    /// Set the 'from' value to the current one.
    /// </summary>
    public override void SetStartToCurrentValue() { from = value; }

    /// <summary>
    /// Set the 'to' value to the current one.
    /// </summary>
    public override void SetEndToCurrentValue() { to = value; }
}
