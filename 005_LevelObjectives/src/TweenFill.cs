using UnityEngine;

[RequireComponent( typeof( UIBasicSprite ) )]
[AddComponentMenu( "NGUI/Tween/Tween Fill" )]
public class TweenFill : UITweener
{
    /// <summary>
    /// Fill runs from 0 (empty) to 1 (full). Range only limits what the inspector accepts.
    /// </summary>
    [Range( 0f, 1f )]
    public float from = 1f;
    [Range( 0f, 1f )]
    public float to = 1f;

    bool mCached = false;
    UIBasicSprite m_SpriteBasic;

    /// <summary>
    /// Looks up a UISprite. With none found the value reads 0 and writes are ignored.
    /// </summary>
    void Cache()
    {
        mCached = true;
        m_SpriteBasic = GetComponent<UISprite>();
    }

    /// <summary>
    /// Tween's current value.
    /// </summary>

    public float value
    {
        get
        {
            if ( !mCached ) Cache();
            if ( m_SpriteBasic != null )
                return m_SpriteBasic.fillAmount;

            return 0.0f;
        }
        set
        {
            if ( !mCached ) Cache();
            if ( m_SpriteBasic != null )
            {
                m_SpriteBasic.fillAmount = value;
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

    static public TweenFill Begin( GameObject go, float duration, float fill )
    {
        TweenFill comp = UITweener.Begin<TweenFill>( go, duration, 0f );
        // Starts from the current fill. A zero or negative duration applies the target fill at
        // once and disables the tweener.
        comp.from = comp.value;
        comp.to = fill;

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
