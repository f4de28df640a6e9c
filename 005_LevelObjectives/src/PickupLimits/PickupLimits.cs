using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using System;
using System.Linq;
#endif

[System.Serializable]
public struct PickupLimitData
{    
    [HybridAssetPath("Data/Pickups/", false, null, HybridAssetPath.ShowMode.BothThemes)] public string ModelTypePath;
    public int MaxNumberInLevel;

    public BrivaRo.PickupManager.FFPickupDefinition LoadPickupDefition()
    {
        return HybridAssetMgr.Instance.LoadAsset<BrivaRo.PickupManager.FFPickupDefinition>(ModelTypePath);
    }
}


namespace PickupLimits
{
    public class PickupLimiter : SingletonMonoBehaviour<PickupLimiter>
    {
        private Dictionary<BrivaRo.PickupManager.FFPickupDefinition, CollectedPickupInfo> m_LimitMap;

        // --------------------------------------------
        // Private Methods
        // --------------------------------------------

        private void Start()
        {
            SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd += OnLevelDidEnd;
        }

        public bool HasLimits { get { return !(m_LimitMap == null); } }

        public void SetPickupLimits(IList<PickupLimitData> limitsData)
        {
            m_LimitMap = new Dictionary<BrivaRo.PickupManager.FFPickupDefinition, CollectedPickupInfo>();

            for (int i = 0; i < limitsData.Count; i++)
            {
                PickupLimitData limitData = limitsData[i];

                BrivaRo.PickupManager.FFPickupDefinition pickupDef = limitData.LoadPickupDefition();

                if (pickupDef == null)
                {
                    Debug.LogError("in SetPickupLimits: failed to load pickup def with path " + limitData.ModelTypePath);
                    continue;
                }

                if (m_LimitMap.ContainsKey(pickupDef))
                {
                    MoonBug.LogError("in SetPickupLimits: multiple limits for a pickup def - this can happen if there is a duplicated asset path in the Pickup Limit list", Application.isEditor);
                    continue;
                }

                CollectedPickupInfo info = new CollectedPickupInfo();
                info.limit = limitData;
                info.pickupType = pickupDef;

                m_LimitMap.Add(info.pickupType, info);
            }
        }

        internal void RegisterPickup(PickupBase pickup)
        {
            CollectedPickupInfo info;

            if(HasLimits && m_LimitMap.TryGetValue(pickup.ModelType, out info) && !info.pickups.Contains(pickup))
                info.pickups.Add(pickup);
        }

        private void OnLevelDidEnd()
        {
            m_LimitMap = null;
        }

        public void ApplyPickupLimits()
        {
            foreach( CollectedPickupInfo info in m_LimitMap.Values )
            {
                List<PickupBase> pickUps = new List<PickupBase>(info.pickups);

                Random_Shuffle.Shuffle(pickUps);

                int toDeactivate = pickUps.Count - info.limit.MaxNumberInLevel;
                for(int i = 0; i < toDeactivate; i++)
                {
                    pickUps[i].gameObject.SetActive(false);
                }
            }
        }

        // --------------------------------------------
        // Inner Classes
        // --------------------------------------------

        private sealed class CollectedPickupInfo
        {
            public PickupLimitData limit;
            public BrivaRo.PickupManager.FFPickupDefinition pickupType;
            public List<PickupBase> pickups = new List<PickupBase>();
        }
    }
}
