/*
 * Serializable list of objective descriptors for one set, read by LevelObjectiveMgr when building
 * instances; FormerlySerializedAs keeps data saved under the older field name.
 */
using System;
using UnityEngine.Serialization;

namespace LevelObjectives
{
    [Serializable]
    public class LevelObjectiveSetData
    {
        [FormerlySerializedAs("NewObjectives")]
        public ObjectiveRewardDescriptor[] ObjectiveDescriptors = new ObjectiveRewardDescriptor[0];
    }
}
