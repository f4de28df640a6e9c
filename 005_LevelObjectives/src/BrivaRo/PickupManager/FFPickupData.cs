using System;

namespace BrivaRo.PickupManager
{
    /// <summary>
    /// A pickup the manager knows, by its definition.
    /// </summary>
    [Serializable]
    public class FFPickupData
    {
        public FFPickupDefinition DataReference;
    }
}
