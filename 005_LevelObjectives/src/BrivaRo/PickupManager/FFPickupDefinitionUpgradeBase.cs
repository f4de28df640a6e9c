using System;

namespace BrivaRo.PickupManager
{
    /// <summary>
    /// One upgrade level of a pickup: how long it lasts once collected, and the amount it gives.
    /// </summary>
    [Serializable]
    public class FFPickupDefinitionUpgradeBase
    {
        /// <summary>
        /// Seconds the pickup stays active.
        /// </summary>
        public float m_Duration;
        public float m_Value;
    }
}
