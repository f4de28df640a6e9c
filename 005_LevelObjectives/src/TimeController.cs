/*
 * Scales the physics step with Time.timeScale so fixed updates keep pace with slowed or sped-up
 * time.
 */
using UnityEngine;

public class TimeController : MonoBehaviour {
    private float m_OriginalFixedDeltaTime = -1;

    void Awake()
    {
        if(m_OriginalFixedDeltaTime == -1) {
            m_OriginalFixedDeltaTime = Time.fixedDeltaTime;
        }
    }

    void Update()
    {
        if (Time.timeScale != 1.0f)
        {
            // At timeScale 0.5 and a 0.02 original step, the step becomes 0.01.
            Time.fixedDeltaTime = m_OriginalFixedDeltaTime * Time.timeScale;
        }
        else if (Time.fixedDeltaTime != m_OriginalFixedDeltaTime)
        {
            Time.fixedDeltaTime = m_OriginalFixedDeltaTime;
        }
    }
}
