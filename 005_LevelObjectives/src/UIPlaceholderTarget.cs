/*
 * Lists the labels and sprites in a prefab that placeholders may override, looked up by GameObject
 * name. It drops repeated entries when the component is validated in the editor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class UIPlaceholderTarget : MonoBehaviour
{
	[SerializeField]
	private List<UILabel> m_CustomisableLabels;

	[SerializeField]
	private List<UISprite> m_CustomisableSprites;

	public List<UILabel> CustomisableLabels
	{
		get
		{
			return m_CustomisableLabels;
		}
	}

	public List<UISprite> CustomisableSprites
	{
		get
		{
			return m_CustomisableSprites;
		}
	}

	private void OnValidate()
	{
		// Scans from the end and compares references, so repeats are removed and the first
		// occurrence stays. For [A, B, A], index 2 counts A twice and is removed; A at index 0
		// then counts once.
		for (int labelIndex = CustomisableLabels.Count - 1; labelIndex >= 0; labelIndex--)
		{
			if (CustomisableLabels.Count((UILabel el) => el == CustomisableLabels[labelIndex]) > 1)
			{
				Debug.LogError("SimpleUI: More than one label with name '" + CustomisableLabels[labelIndex].name, base.gameObject);
				CustomisableLabels.RemoveAt(labelIndex);
			}
		}
		for (int spriteIndex = CustomisableSprites.Count - 1; spriteIndex >= 0; spriteIndex--)
		{
			if (CustomisableSprites.Count((UISprite el) => el == CustomisableSprites[spriteIndex]) > 1)
			{
				Debug.LogError("SimpleUI: More than one sprite with name '" + CustomisableSprites[spriteIndex].name, base.gameObject);
				CustomisableSprites.RemoveAt(spriteIndex);
			}
		}
	}

	public UISprite FindCustomisableSprite(string spriteName)
	{
		for (int i = 0; i < m_CustomisableSprites.Count; i++)
		{
			// Returns the first entry whose name matches, or null when none does.
			if (m_CustomisableSprites[i].name == spriteName)
			{
				return m_CustomisableSprites[i];
			}
		}
		return null;
	}

	public UILabel FindCustomisableLabel(string labelName)
	{
		for (int i = 0; i < CustomisableLabels.Count; i++)
		{
			if (CustomisableLabels[i].name == labelName)
			{
				return CustomisableLabels[i];
			}
		}
		return null;
	}
}
