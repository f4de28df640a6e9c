using UnityEngine;

/// <summary>
/// Inform the inspector to change the properties displayed.
/// </summary>
public class FxMathFloat : PropertyAttribute
{
}
