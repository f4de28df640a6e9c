/*
 * NGUI tweener that drives the fill value of a UIProgressBar or a ClippedProgressBar on the same
 * object. The value property looks up both components once, reads from the UIProgressBar first,
 * and writes to whichever are present. OnUpdate either lerps from 'from' to 'to', or in m_Fixed
 * mode fills from 0 and stops at 'to'.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Progress")]
public class TweenProgress : UITweener
{
    public bool m_Fixed = false;
    bool mStarted = false;

    [Range(0f, 1f)]
    public float from = 1f;
    [Range(0f, 1f)]
    public float to = 1f;

    /// <summary>
    /// Tween's current value.
    /// </summary>
    public float value
    {
        get
        {
            if (!mStarted) Init();
            if (mWidget != null) return mWidget.value;
            if (mClippedWidget != null) return mClippedWidget.value;
            return 1f;
        }
        set
        {
            if (!mStarted) Init();
            if (mWidget != null) mWidget.value = value;
            if (mClippedWidget != null) mClippedWidget.value = value;
        }
    }


    private UIProgressBar mWidget;
    private ClippedProgressBar mClippedWidget;
    void Init()
    {
        mStarted = true;
        mWidget = GetComponent<UIProgressBar>();
        mClippedWidget = GetComponent<ClippedProgressBar>();
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if(!m_Fixed)
        {
            value = Mathf.Lerp(from, to, factor);
        }
        else
        {
            // In fixed mode 'from' is ignored: with to = 0.6, factor 0.3 gives 0.3, and once
            // factor reaches 0.6 the value holds at 0.6 and tweenFactor jumps to 1, ending the
            // tween.
            if (factor >= to)
            {
                tweenFactor = 1;
            }
            value = Mathf.Clamp(Mathf.Lerp(0, 1, factor), 0, to);
        }
        
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    static public TweenProgress Begin(GameObject go, float duration, float value)
    {
        TweenProgress comp = UITweener.Begin<TweenProgress>(go, duration);
        comp.from = comp.value;
        comp.to = value;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    
    public override void SetStartToCurrentValue() { from = value; }
    public override void SetEndToCurrentValue() { to = value; }
}
