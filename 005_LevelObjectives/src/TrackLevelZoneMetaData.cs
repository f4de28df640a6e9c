/*
 * Asset that lists zone names with their localised display names. GetZoneMeta searches linearly
 * and returns the first entry with a matching name, or null when none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Zones/TrackLevelZoneData")]
public class TrackLevelZoneMetaData : ScriptableObject
{
    [SerializeField]
    private List<TrackLevelZoneMetaData.MetaData> m_Entries;

    public TrackLevelZoneMetaData.MetaData GetZoneMeta(string ZoneName)
    {
        for (int index = 0; index < this.m_Entries.Count; ++index)
        {
            if (this.m_Entries[index].ZoneName == ZoneName)
                return this.m_Entries[index];
        }
        return null;
    }

    [Serializable]
    public class MetaData
    {
        public string ZoneName;
        [UILocalisation(null)]
        public string LocalisedName;
    }
}
