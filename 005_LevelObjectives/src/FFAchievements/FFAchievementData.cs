/*
 * Defines an achievement asset by its ID and the number of steps needed to complete it. Activate
 * and DeActivate flip a runtime flag and run the subclass hooks, at most once for each change of
 * state. Progress calls are passed to the achievement manager, keyed by this asset's ID.
 */
using UnityEngine;
namespace FFAchievements
{
    public abstract class FFAchievementData : ScriptableObject
    {
        [SerializeField]
        private string m_ID;

        public string ID { get { return m_ID; } }
        /// <summary>
        /// Keeps values that assets saved under the old field name, so existing assets load their
        /// step count into m_TotalSteps.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("m_TotalAmount")]
        [SerializeField]
        private int m_TotalSteps = 1;
        public int TotalSteps { get { return m_TotalSteps; } }
        /// <summary>
        /// Not serialized, so it starts false on every loaded or instantiated copy.
        /// </summary>
        private bool m_Activated = false;
        public bool IsActivated { get { return m_Activated; } }

        /// <summary>
        /// A second Activate without a DeActivate in between only logs an error, so OnActivated
        /// never runs twice in a row.
        /// </summary>
        public void Activate()
        {
            if(m_Activated)
            {
                Debug.LogError("Achievement Data : " + name + " is already activated", this);
                return;
            }
            m_Activated = true;
            OnActivated();
        }
        protected abstract void OnActivated();
        public void DeActivate()
        {
            if (!m_Activated)
            {
                Debug.LogError("Achievement Data : " + name + " is already deactivated", this);
                return;
            }
            m_Activated = false;
            OnDeactivated();
        }
        public abstract void OnDeactivated();
        /// <summary>
        /// Progress is stored per ID in the manager, so every copy of this asset with the same ID
        /// shares one counter.
        /// </summary>
        public void IncrementProgress(int k_Amount = 1)
        {
            FFAchievementManager.Instance.IncrementProgress(ID, k_Amount);
        }
        public bool TryGetProgress(out int k_Amount)
        {
            return FFAchievementManager.Instance.TryGetProgress(ID, out k_Amount);
        }
    }
}
