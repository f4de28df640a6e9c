/*
 * Tweens a camera's field of view. There is no cache flag; value reads and writes fieldOfView
 * through a lazily fetched Camera each time. The update step blends from and to by hand without
 * clamping. From 45 to 60 at a factor of 1.2 gives 63, so factors outside 0 to 1 extrapolate.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
[AddComponentMenu( "NGUI/Tween/Tween Field of View" )]
public class TweenFOV : UITweener
{
    public float from = 45f;
    public float to = 45f;

    Camera mCam;

    /// <summary>
    /// RequireComponent guarantees a Camera exists, so this lookup is expected to succeed. It is
    /// repeated only if the reference becomes null.
    /// </summary>
    public Camera cachedCamera { get { if ( mCam == null ) mCam = GetComponent<Camera>(); return mCam; } }

    [System.Obsolete( "Use 'value' instead" )]
    public float fov { get { return this.value; } set { this.value = value; } }

    /// <summary>
    /// Tween's current value.
    /// </summary>

    public float value
    {
        get { return cachedCamera.fieldOfView; }
        set { cachedCamera.fieldOfView = value; }
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    protected override void OnUpdate( float factor, bool isFinished ) { value = from * ( 1f - factor ) + to * factor; }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public TweenFOV Begin( GameObject go, float duration, float fov )
    {
        TweenFOV comp = UITweener.Begin<TweenFOV>( go, duration, 0f );
        comp.from = comp.value;
        comp.to = fov;

        // A zero or negative duration sets the new field of view at once and disables the tweener.
        if ( duration <= 0f )
        {
            comp.Sample( 1f, true );
            comp.enabled = false;
        }
        return comp;
    }

    [ContextMenu( "Set 'From' to current value" )]
    public override void SetStartToCurrentValue() { from = value; }

    [ContextMenu( "Set 'To' to current value" )]
    public override void SetEndToCurrentValue() { to = value; }

    /// <summary>
    /// These editor-only helpers push the stored endpoints onto the live camera for previewing.
    /// </summary>
    [ContextMenu( "Assume value of 'From'" )]
    void SetCurrentValueToStart() { value = from; }

    [ContextMenu( "Assume value of 'To'" )]
    void SetCurrentValueToEnd() { value = to; }
}
