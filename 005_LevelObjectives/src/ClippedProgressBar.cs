/*
 * Draws an NGUI progress bar by shrinking a clipping panel, anchored to this widget, from its
 * right or top edge. SetValue stores a clamped target, and Update eases the drawn value toward it
 * over the requested time. It uses unscaled time, so the bar keeps moving while time scale is
 * zero. Each change re-anchors the panel and forces it to rebuild. The component also runs in edit
 * mode, so inspector edits redraw at once.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class ClippedProgressBar : MonoBehaviour
{
    public enum BarDirection
    {
        RIGHT,
        UP
    }

    public const float DEFAULT_ANIM_TIME = 1.5f;

    [SerializeField]
    private UIPanel m_ClippingPanel;

    [SerializeField]
    private UIPanel m_NonClippingPanel;

    [SerializeField]
    [Range(0f, 1f)]
    private float m_Value;

    [SerializeField]
    private BarDirection m_Direction;

    private float mAnimTime;

    private float mAnimCurTime;

    private float mLastValue;

    private float mDrawnValue;

    private UIWidget mWidget;

    private bool mDirty;

    /// <summary>
    /// Returns the value currently drawn, which lags behind the target during an animation.
    /// </summary>
    public float value
    {
        get
        {
            return mDrawnValue;
        }
        set
        {
            SetValue(value);
        }
    }

    public bool IsAnimating
    {
        get
        {
            // A zero duration means an instant change, never an animation.
            if (mAnimTime == 0f)
            {
                return false;
            }
            return mAnimCurTime < mAnimTime;
        }
    }

    private UIWidget widget()
    {
        if (mWidget == null)
        {
            mWidget = GetComponent<UIWidget>();
        }
        return mWidget;
    }

    private void Awake()
    {
        if (m_ClippingPanel != null)
        {
            m_ClippingPanel.clipping = UIDrawCall.Clipping.SoftClip;
            m_ClippingPanel.clipSoftness = Vector2.zero;
            m_ClippingPanel.SetAnchor(widget().gameObject);
        }
    }

    private void Update()
    {
        // mDirty forces a redraw even when the new target equals the drawn value.
        if (m_Value != mDrawnValue || mDirty)
        {
            if (mAnimTime > 0f)
            {
                mAnimCurTime += Time.unscaledDeltaTime;
                if (mAnimCurTime > mAnimTime)
                {
                    mAnimCurTime = mAnimTime;
                }
                // Example: going from 0.2 to 0.8 over 1.5 s, the bar draws 0.5 after 0.75 s.
                mDrawnValue = Mathf.Lerp(mLastValue, m_Value, mAnimCurTime / mAnimTime);
            }
            else
            {
                mDrawnValue = m_Value;
            }
            UpdateClippingValue();
        }
    }

    public void SetDepth(int depth)
    {
        m_ClippingPanel.depth = depth;
        if (m_NonClippingPanel != null)
        {
            // The non-clipping panel sits one depth above the clipped bar so it draws over it.
            m_NonClippingPanel.depth = depth + 1;
        }
    }

    public void ForceAnimationEnd()
    {
        mAnimTime = 0f;
        mAnimCurTime = 0f;
        mDrawnValue = m_Value;
        UpdateClippingValue();
    }

    public void SetValue(float setVal, float animTime = 0f)
    {
        // An animation starts from whatever is drawn now, so retargeting mid-animation continues
        // from the current position.
        mLastValue = mDrawnValue;
        mAnimTime = animTime;
        mAnimCurTime = 0f;
        m_Value = Mathf.Clamp01(setVal);
        mDirty = true;
    }

    private void UpdateClippingValue()
    {
        if (widget() != null && m_ClippingPanel != null)
        {
            if (m_Direction == BarDirection.RIGHT)
            {
                // Pulls the right anchor in by the unfilled share of the width, e.g. a widget 200
                // wide at 0.25 gives an offset of -150.
                m_ClippingPanel.SetAnchor(widget().gameObject, 0, 0, (int)(0f - widget().width * (1f - mDrawnValue)), 0);
            }
            else
            {
                m_ClippingPanel.SetAnchor(widget().gameObject, 0, 0, 0, (int)(0f - widget().height * (1f - mDrawnValue)));
            }
            // Forces the panel to recompute and rebuild its draw calls now, so the new clip region
            // shows this frame.
            m_ClippingPanel.Refresh();
            m_ClippingPanel.SetDirty();
            m_ClippingPanel.RebuildAllDrawCalls();
            m_ClippingPanel.Update();
        }
        mDirty = false;
    }
}
