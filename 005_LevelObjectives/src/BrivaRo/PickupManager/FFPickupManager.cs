using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.PickupManager
{
    /// <summary>
    /// Knows the game's pickups by definition type and runs the collected ones for their duration.
    /// A collected pickup becomes active (OnPickupStateChanged with true); when its time has run
    /// out it ends (OnPickupStateChanged with false, then PickupComplete). The pickups in the
    /// world register while they are enabled and are updated from here.
    /// </summary>
    public abstract class FFPickupManager : MonoBehaviour
    {
        [SerializeField]
        protected FFPickupData[] _pickups = new FFPickupData[0];

        protected List<FFActivePickup> _activePickups = new List<FFActivePickup>();

        private List<FFPickupModel> m_CollectionPickups = new List<FFPickupModel>();

        public event Action<FFActivePickup, bool> OnPickupStateChanged;

        public event Action<FFActivePickup> PickupComplete;

        protected virtual void Start()
        {
            ReadUpgradeLevels();
        }

        protected virtual void Update()
        {
            // A copy, as a pickup that is collected or disabled leaves the list.
            FFPickupModel[] lPickups = m_CollectionPickups.ToArray();
            for (int i = 0; i < lPickups.Length; i++)
            {
                lPickups[i].OnPickupUpdate();
            }

            // Backwards, as an ended pickup leaves the list.
            for (int i = _activePickups.Count - 1; i >= 0; i--)
            {
                if (i >= _activePickups.Count)
                {
                    continue;
                }
                FFActivePickup lActive = _activePickups[i];
                if (lActive.Tick(Time.deltaTime))
                {
                    _activePickups.Remove(lActive);
                    if (OnPickupStateChanged != null)
                    {
                        OnPickupStateChanged(lActive, false);
                    }
                    if (PickupComplete != null)
                    {
                        PickupComplete(lActive);
                    }
                }
            }
        }

        /// <summary>
        /// The level of a pickup's upgrades that the player has bought.
        /// </summary>
        protected abstract int GetUpgradeLevelFromStorage(FFPickupData pickup);

        /// <summary>
        /// Readies the pickups for a new run: none is active, and each definition is at the
        /// upgrade level the player has now.
        /// </summary>
        public void PreparePickups()
        {
            ClearPickups();
            ReadUpgradeLevels();
        }

        private void ReadUpgradeLevels()
        {
            for (int i = 0; i < _pickups.Length; i++)
            {
                if (_pickups[i].DataReference != null)
                {
                    _pickups[i].DataReference.CurrentUpgradeLevel = GetUpgradeLevelFromStorage(_pickups[i]);
                }
            }
        }

        /// <summary>
        /// A pickup of the given definition type was collected: its definition is told, and it
        /// becomes active. Null when the type is not one of this manager's pickups.
        /// </summary>
        public virtual FFActivePickup OnPickup(FFPickupModel model, Type type, bool collected)
        {
            FFPickupData lData = GetPickup(type);
            if (lData == null)
            {
                return null;
            }
            lData.DataReference.OnPickup(collected);
            return ActivatePickup(lData);
        }

        /// <summary>
        /// Starts the pickup for the duration of its current upgrade level; one already active
        /// starts its duration again. Listeners hear of it either way.
        /// </summary>
        public FFActivePickup ActivatePickup(FFPickupData pickup)
        {
            pickup.DataReference.CurrentUpgradeLevel = GetUpgradeLevelFromStorage(pickup);
            FFPickupDefinitionUpgradeBase lUpgrade = pickup.DataReference.GetCurrentUpgradeLevel();
            float lDuration = lUpgrade != null ? lUpgrade.m_Duration : 0f;

            FFActivePickup lActive = GetActivePickup(pickup.DataReference.GetType());
            if (lActive != null)
            {
                lActive.Restart(lDuration);
            }
            else
            {
                lActive = new FFActivePickup(pickup, lDuration);
                _activePickups.Add(lActive);
            }

            if (OnPickupStateChanged != null)
            {
                OnPickupStateChanged(lActive, true);
            }
            return lActive;
        }

        /// <summary>
        /// Ends every active pickup at once; listeners hear each one end, but none completes.
        /// </summary>
        public virtual void ClearPickups()
        {
            List<FFActivePickup> lCleared = new List<FFActivePickup>(_activePickups);
            _activePickups.Clear();
            for (int i = 0; i < lCleared.Count; i++)
            {
                if (OnPickupStateChanged != null)
                {
                    OnPickupStateChanged(lCleared[i], false);
                }
            }
        }

        /// <summary>
        /// The pickup whose definition is of exactly this type, or null.
        /// </summary>
        public FFPickupData GetPickup(Type type)
        {
            for (int i = 0; i < _pickups.Length; i++)
            {
                if (_pickups[i].DataReference != null && _pickups[i].DataReference.GetType() == type)
                {
                    return _pickups[i];
                }
            }
            return null;
        }

        public FFActivePickup GetActivePickup(Type type)
        {
            for (int i = 0; i < _activePickups.Count; i++)
            {
                if (_activePickups[i].GetPickupType() == type)
                {
                    return _activePickups[i];
                }
            }
            return null;
        }

        public bool HasActivePickup(Type type)
        {
            return GetActivePickup(type) != null;
        }

        public void PausePickup(Type type, bool pause)
        {
            FFActivePickup lActive = GetActivePickup(type);
            if (lActive != null)
            {
                lActive.Pause(pause);
            }
        }

        public bool PickupPaused(Type type)
        {
            FFActivePickup lActive = GetActivePickup(type);
            return lActive != null && lActive.Paused;
        }

        public void CollectionRegisterPickup(FFPickupModel pickup)
        {
            if (!m_CollectionPickups.Contains(pickup))
            {
                m_CollectionPickups.Add(pickup);
            }
        }

        public void CollectionReleasePickup(FFPickupModel pickup)
        {
            m_CollectionPickups.Remove(pickup);
        }
    }
}
