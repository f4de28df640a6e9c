using System;

namespace BrivaRo.LorraNor
{
    /// <summary>
    /// One bundle of the database: its name, and its variant when it has one.
    /// </summary>
    [Serializable]
    public class AssetBundleInfo
    {
        public string Name;
        public string Variant;

        /// <summary>
        /// "name.variant", or the name alone for a bundle without a variant.
        /// </summary>
        public string FullName
        {
            get { return string.IsNullOrEmpty(Variant) ? Name : Name + "." + Variant; }
        }
    }
}
