using System;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule
{
    /// <summary>
    /// One resource path known to the separator database.
    /// </summary>
    [Serializable]
    public class ResourceFile
    {
        [Flags]
        public enum eFlags
        {
            None = 0,
            IsGameObject = 1,
        }

        public string m_ResourcePath;
        public eFlags m_Flags;

        public bool HasFlags(eFlags lFlags)
        {
            return (m_Flags & lFlags) == lFlags;
        }
    }
}
