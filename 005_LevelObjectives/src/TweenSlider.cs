/*
 * UISlider that can ease to a new value over m_TweenTime seconds instead of jumping. SetValue
 * records the start and end values, Update counts the time down, and OnDisable snaps an unfinished
 * tween to its end value.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Tween Slider")]
public class TweenSlider : UISlider
{
	[SerializeField]
	bool m_IgnoreTimeScale = true;
	[SerializeField]
	float m_TweenTime = 0.1f;
	float m_CurrentTime;
	float m_StartValue;
	float m_EndValue;

    public float tweenTime
    {
        get
        {
            return m_TweenTime;
        }

        set
        {
            m_TweenTime = value;
        }
    }

    public void SetValue(float value)
    {
        if (mValue != value)
        {
            if (m_TweenTime > 0)
            {
                m_CurrentTime = m_TweenTime;
                m_StartValue = mValue;
                m_EndValue = value;
            }
            else
            {
                this.value = value;
            }
        }
    }

    void OnDisable()
    {
        if (m_CurrentTime > 0)
        {
            m_CurrentTime = 0;
            this.value = m_EndValue;
        }
    }

	void Update()
	{
		if (m_CurrentTime > 0)
		{
            // Mathf.Lerp clamps, so when the countdown drops below zero the last frame lands
            // exactly on m_EndValue; RealTime is used when time scale is ignored.
            m_CurrentTime -= (!m_IgnoreTimeScale) ? Time.deltaTime : RealTime.deltaTime;
			this.value = Mathf.Lerp(m_StartValue, m_EndValue, 1 - m_CurrentTime / m_TweenTime);
		}
	}

}
