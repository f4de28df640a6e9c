/*
 * Animates a transform's localPosition. TweenPosition copies a template's settings into a new
 * tween bound to the transform and plays it, so one serialized template can drive many objects.
 * OnUpdate lerps from m_From to m_To.
 */
using System;
using UnityEngine;

[Serializable]
public class FFTweenPosition : FFTweenBase
{
    [SerializeField] private Vector3 m_From = Vector3.zero;
    [SerializeField] private Vector3 m_To = Vector3.zero;

    public static void TweenPosition(Transform transform, FFTweenPosition tween)
    {
        if (transform != null)
        {
            var ffTween = new FFTweenPosition();
            ffTween.Copy(transform.gameObject, tween);
            ffTween.Play();
		}
	}

    private void Copy(GameObject go, FFTweenPosition tween) 
	{
        Copy(go, (FFTweenBase)tween);
        m_From = tween.m_From;
        m_To = tween.m_To;
    }

    protected override void OnUpdate(float factor)
    {
        m_TargetTrans.localPosition = Vector3.Lerp(m_From, m_To, factor);
    }
}
