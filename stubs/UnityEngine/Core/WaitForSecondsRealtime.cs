// Stand-in for the engine's WaitForSecondsRealtime: waits on unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f)
                {
                    // Unscaled frame time here, not Unity's real clock.
                    m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < m_WaitUntil)
                {
                    return true;
                }
                m_WaitUntil = -1f;
                return false;
            }
        }
    }
}
