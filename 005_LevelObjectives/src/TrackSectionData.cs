using System;
using ResourceMan;

[Serializable]
public class TrackSectionData
{
    public string name;
    
    // set if the designer should use it for something other than generating track
    public bool ignore;
    /// <summary>
    /// Exported when the prefab is compiled.
    /// </summary>
    public int repeatLaneItems;       // will get exported when parsing when the prefab is compiled.
    /// <summary>
    /// Entries are asset paths under the Lane Items prefab folder, using the .prefab extension.
    /// </summary>
    [ResManAsset("Prefabs/Track Layers/LaneItems/", ".prefab")]
    public string[] laneItems;

    /// Defines the track categories which lane items require or exclude
    [Serializable]
    public class Criteria
    {
        /// <summary>
        /// Flags that lane items require or exclude, treated as a TrackCategory bitmask.
        /// </summary>
        [EnumFlags(typeof(TrackCategory))]
        public TrackCategory trackCatsRequire;
        [EnumFlags(typeof(TrackCategory))]
        public TrackCategory trackCatsExclude;
    }
    public Criteria laneItemCriteria;
}
