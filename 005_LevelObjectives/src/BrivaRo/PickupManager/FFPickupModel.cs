using BrivaRo.DesignPatterns.ServiceLocators;
using UnityEngine;

namespace BrivaRo.PickupManager
{
    /// <summary>
    /// A pickup in the world. Whatever enters its trigger collects it, when CanPickup allows: the
    /// manager is told first, then OnPickup runs. While registered with the manager, OnPickupUpdate
    /// runs every frame the manager is enabled.
    /// </summary>
    public class FFPickupModel : MonoBehaviour
    {
        [SerializeField]
        private FFPickupDefinition m_ModelType;

        protected Transform m_CachedTransform;

        /// <summary>
        /// The definition of the kind of pickup this is.
        /// </summary>
        public FFPickupDefinition ModelType
        {
            get { return m_ModelType; }
        }

        public virtual void Awake()
        {
            m_CachedTransform = transform;
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual bool CanPickup()
        {
            return true;
        }

        public virtual void OnPickup()
        {
        }

        public virtual void OnPickupUpdate()
        {
        }

        private void OnTriggerEnter(Collider other)
        {
            if (m_ModelType == null || !CanPickup())
            {
                return;
            }
            FFPickupManager lManager = ServiceLocator.Instance.GetService<FFPickupManager>();
            if (lManager == null)
            {
                return;
            }
            lManager.OnPickup(this, m_ModelType.GetType(), true);
            OnPickup();
        }
    }
}
