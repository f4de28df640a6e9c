/*
 * Steps every registered FFTweenBase once per frame and drops tweens that report finished or are
 * null. DeregisterTweenAll removes every tween aimed at a given transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class FFTweenManager : SingletonMonoBehaviour<FFTweenManager>
{
    [SerializeField]
    private List<FFTweenBase> m_Tweens = new List<FFTweenBase>(32);

    private void Update()
    {
        int iMax = m_Tweens.Count;
        if(iMax > 0)
        {
            // Walking backwards lets RemoveAt drop entries without skipping the one that slides
            // into the freed index.
            for(int i=iMax-1; i>-1; --i)
            {
                FFTweenBase current = m_Tweens[i];
                if(current == null || !current.Update())
                {
                    m_Tweens.RemoveAt(i);
                }
            }
        }
    }

    public void RegisterTween(FFTweenBase tween)
    {
        // FFTweenBase does not override Equals, so this checks instances by reference; registering
        // the same tween twice keeps a single entry.
        if(!m_Tweens.Contains(tween))
        {
            m_Tweens.Add(tween);
        }
    }

    public void DeregisterTween(FFTweenBase tween)
    {
        m_Tweens.Remove(tween);
    }

    public void DeregisterTweenAll(Transform transform)
    {
        if(transform != null)
        {
            int iMax = m_Tweens.Count;
            if(iMax > 0)
            {
                for(int i=iMax-1; i>-1; --i)
                {
                    FFTweenBase current = m_Tweens[i];
                    // Null entries are removed along the way, together with each tween whose
                    // target is this transform.
                    if(current == null || current.target == transform)
                    {
                        m_Tweens.RemoveAt(i);
                    }
                }
            }
        }
    }
}
