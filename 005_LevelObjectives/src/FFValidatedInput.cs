using UnityEngine;

/// <summary>
/// A text input whose whole text is checked again when it loses focus, so text that was pasted or
/// set from code meets the input's validation and character limit too, not only typed characters.
/// </summary>
public class FFValidatedInput : UIInput
{
	protected override void OnSelect(bool isSelected)
	{
		base.OnSelect(isSelected);

		if (!isSelected)
		{
			string validated = Validate(value);
			if (validated != value)
			{
				value = validated;
			}
		}
	}
}
