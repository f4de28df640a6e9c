/*
 * Holds the settings shared by the FF tweens: duration, delay, curve and direction. Play resets
 * the clock, applies the starting value at once and registers the tween with FFTweenManager. The
 * manager then calls Update every frame until it returns false. Subclasses apply the curved 0..1
 * factor in OnUpdate.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class FFTweenBase
{
    [Serializable]
	public enum ePlayStyle
    {
        Forward = 0,
        Reverse = 1,
    }

    [SerializeField] private float m_Duration = 1f;
    [SerializeField] private float m_Delay;
    [SerializeField] private AnimationCurve m_Curve;
    [SerializeField] private ePlayStyle m_PlayStyle;
    private float m_Time;
    private GameObject m_TargetGo;
    protected Transform m_TargetTrans;

    public Transform target
    {
		get
		{
			return(m_TargetTrans);
		}
    }

    protected void Copy(GameObject sourceObject, FFTweenBase source)
    {
        m_TargetGo =sourceObject;
	    m_TargetTrans = sourceObject != null ? sourceObject.transform : null;
		m_Duration	=source.m_Duration;
		m_Delay		=source.m_Delay;
        m_Curve		=source.m_Curve;
        m_PlayStyle	=source.m_PlayStyle;
    }

	protected void Play()
    {
        m_Time = 0f;

        // Forward starts at factor 0 and Reverse at factor 1; when a curve is set, the factor
        // passes through it first.
        var factor = m_PlayStyle == ePlayStyle.Reverse ? 1f : 0f;
        OnUpdate(m_Curve != null ? m_Curve.Evaluate(factor) : factor);

        SingletonMonoBehaviour<FFTweenManager>.Instance.RegisterTween(this);
    }

    public bool Update()
    {
        // Returning false tells FFTweenManager to drop the tween, so a destroyed or inactive
        // target ends it.
        if ((m_TargetGo == null) || !m_TargetGo.activeInHierarchy)
	    {
			return(false);
	    }
        
        if(m_Duration <= 0f || m_Delay < 0f) 
		{
			return(false);
		}

        m_Time += Time.deltaTime;

        // Clamping makes the final frame land exactly on factor 1 instead of overshooting.
        if (m_Time > (m_Duration+m_Delay)) m_Time = (m_Duration+m_Delay);

        if (m_Time<m_Delay) return true;

        // For example, with a duration of 2, a delay of 0.5 and m_Time at 1.5, factor = (1.5 -
        // 0.5) / 2 = 0.5; Reverse also gives 0.5, and at m_Time 1.0 Reverse gives 0.75.
        var factor	=((m_Time-m_Delay)/m_Duration);
        // Taken before the reversal, so the frame that reaches the end still applies the final
        // value and then reports finished.
        bool returnValue = factor < 1f;

        if (m_PlayStyle == ePlayStyle.Reverse) factor = 1f - factor;
            OnUpdate(m_Curve != null ? m_Curve.Evaluate(factor) : factor);

        return returnValue;
    }

    protected abstract void OnUpdate(float factor);
}
