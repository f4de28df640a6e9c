using System;

namespace BrivaRo.PickupManager
{
    /// <summary>
    /// A collected pickup while it lasts: its time left runs down from its duration unless it is
    /// paused.
    /// </summary>
    public class FFActivePickup
    {
        private FFPickupData m_Data;
        private float m_Duration;
        private float m_TimeLeft;
        private bool m_Paused;
        private float m_CooldownScale = 1f;

        public FFActivePickup(FFPickupData data, float duration)
        {
            m_Data = data;
            Restart(duration);
        }

        public FFPickupData Data
        {
            get { return m_Data; }
        }

        public float Duration
        {
            get { return m_Duration; }
        }

        public float TimeLeft
        {
            get { return m_TimeLeft; }
        }

        public bool Paused
        {
            get { return m_Paused; }
        }

        public Type GetPickupType()
        {
            return m_Data.DataReference.GetType();
        }

        public void Pause(bool pause)
        {
            m_Paused = pause;
        }

        /// <summary>
        /// The time left runs down at this rate from now on: below 1 the pickup cools down
        /// slower and lasts longer.
        /// </summary>
        public void ScaleCooldown(float scale)
        {
            m_CooldownScale = scale;
        }

        /// <summary>
        /// Collected again while active: the full duration runs again.
        /// </summary>
        internal void Restart(float duration)
        {
            m_Duration = duration;
            m_TimeLeft = duration;
        }

        /// <summary>
        /// Runs the time left down by a frame; true once it has run out.
        /// </summary>
        internal bool Tick(float deltaTime)
        {
            if (!m_Paused)
            {
                m_TimeLeft -= deltaTime * m_CooldownScale;
            }
            return m_TimeLeft <= 0f;
        }
    }
}
