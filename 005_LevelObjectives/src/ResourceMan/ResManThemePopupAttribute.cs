using UnityEngine;

namespace ResourceMan
{
    /// <summary>
    /// Marks a string field, or each string of an array, as a theme name, picked in the inspector
    /// from the loaded themes.
    /// </summary>
    public class ResManThemePopupAttribute : PropertyAttribute
    {
    }
}
