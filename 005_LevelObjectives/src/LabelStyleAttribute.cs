using UnityEngine;

/// <summary>
/// Marks an int field as an index into UIStyleManager's label styles, shown in the inspector as a
/// list of style names.
/// </summary>
public class LabelStyleAttribute : PropertyAttribute
{
	/// <summary>
	/// Whether the list offers "None", the entry at index 0.
	/// </summary>
	public readonly bool IncludeNone;

	public LabelStyleAttribute() : this(true)
	{
	}

	public LabelStyleAttribute(bool includeNone)
	{
		IncludeNone = includeNone;
	}
}
