using System;
using UnityEngine;

[Serializable]
public class FFTweenRotation : FFTweenBase
{
    [SerializeField] private Vector3 m_From = Vector3.zero;
    [SerializeField] private Vector3 m_To = Vector3.zero;

    /// <summary>
    /// Builds a fresh FFTweenRotation for the transform from the template's settings and plays it;
    /// a null transform starts nothing.
    /// </summary>
    public static void TweenRotation(Transform transform, FFTweenRotation tween)
    {
        if (transform != null)
        {
            var ffTween = new FFTweenRotation();
            ffTween.Copy(transform.gameObject, tween);
            ffTween.Play();
		}
	}

    private void Copy(GameObject go, FFTweenRotation tween) 
	{
        Copy(go, (FFTweenBase)tween);
        m_From = tween.m_From;
        m_To = tween.m_To;
    }

    protected override void OnUpdate(float factor)
    {
        // Each Euler angle is lerped on its own rather than slerped, so going from (0,0,0) to
        // (0,360,0) spins a full turn and reaches y = 180 at factor 0.5.
        m_TargetTrans.localRotation = Quaternion.Euler(new Vector3(
			Mathf.Lerp(m_From.x, m_To.x, factor), 
			Mathf.Lerp(m_From.y, m_To.y, factor), 
			Mathf.Lerp(m_From.z, m_To.z, factor)
		));
    }
}
