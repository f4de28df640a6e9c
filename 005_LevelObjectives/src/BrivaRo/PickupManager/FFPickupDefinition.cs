using UnityEngine;

namespace BrivaRo.PickupManager
{
    /// <summary>
    /// A kind of pickup, with its upgrade levels. The manager sets the current level from the
    /// player's storage.
    /// </summary>
    public class FFPickupDefinition : ScriptableObject
    {
        [SerializeField]
        private FFPickupDefinitionUpgradeBase[] m_UpgradeLevels = new FFPickupDefinitionUpgradeBase[0];

        [System.NonSerialized]
        private int m_CurrentUpgradeLevel;

        /// <summary>
        /// The asset's name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        internal int CurrentUpgradeLevel
        {
            get { return m_CurrentUpgradeLevel; }
            set { m_CurrentUpgradeLevel = value; }
        }

        /// <summary>
        /// A stored level past the last one gives the last; null when there are no levels.
        /// </summary>
        public FFPickupDefinitionUpgradeBase GetCurrentUpgradeLevel()
        {
            if (m_UpgradeLevels == null || m_UpgradeLevels.Length == 0)
            {
                return null;
            }
            return m_UpgradeLevels[Mathf.Clamp(m_CurrentUpgradeLevel, 0, m_UpgradeLevels.Length - 1)];
        }

        /// <summary>
        /// Called when a pickup of this kind is collected; isPlayerPickup is false when it was
        /// given rather than collected by the player.
        /// </summary>
        public virtual void OnPickup(bool isPlayerPickup)
        {
        }
    }
}
