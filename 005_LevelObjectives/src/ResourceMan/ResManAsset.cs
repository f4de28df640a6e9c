using UnityEngine;

namespace ResourceMan
{
    /// <summary>
    /// Marks a string field as a path to a file of the loaded themes, for the inspector's picker.
    /// </summary>
    public class ResManAsset : PropertyAttribute
    {
        public ResManAsset(string displayName = null, string postfix = null, string description = null, string[] explicitThemes = null, string[] excludeFolders = null)
        {
            DisplayName = displayName;
            Postfix = postfix;
            Description = description;
            ExplicitThemes = explicitThemes;
            ExcludeFolders = excludeFolders;
        }

        /// <summary>
        /// The folder the picker starts in, or the name shown for the field.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// The ending the picked file's path must have, such as ".prefab".
        /// </summary>
        public string Postfix { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// The only themes, or folders, the picker lists; all when null or empty.
        /// </summary>
        public string[] ExplicitThemes { get; private set; }

        public string[] ExcludeFolders { get; private set; }
    }
}
