/*
 * Animates a transform's localScale from m_From to m_To. TweenScale copies a template's settings
 * into a new tween bound to the transform and plays it, so the template itself is left as it is.
 */
using System;
using UnityEngine;

[Serializable]
public class FFTweenScale : FFTweenBase
{
    [SerializeField] private Vector3 m_From = Vector3.zero;
    [SerializeField] private Vector3 m_To = Vector3.zero;

    public static void TweenScale(Transform transform, FFTweenScale tween)
    {
        if (transform != null)
        {
            var ffTween = new FFTweenScale();
            ffTween.Copy(transform.gameObject, tween);
            ffTween.Play();
        }
	}

    private void Copy(GameObject go, FFTweenScale tween) 
	{
        Copy(go, (FFTweenBase)tween);
        m_From = tween.m_From;
        m_To = tween.m_To;
    }

    protected override void OnUpdate(float factor)
    {
        m_TargetTrans.localScale = Vector3.Lerp(m_From, m_To, factor);
    }
}
