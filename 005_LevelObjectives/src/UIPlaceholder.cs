/*
 * Applies per-placeholder overrides to a spawned UI instance. Once the base class has created the
 * instance, UpdateInstance walks the serialized label and sprite override arrays. It looks up each
 * target by name in the instance's customisable lists and passes each match to an ApplyMod
 * overload. An entry with no name or no match is logged and skipped, so one bad entry does not
 * stop the rest.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIWidget)), ExecuteInEditMode]
public class UIPlaceholder : UIPlaceholderBase<UIPlaceholderTarget>
{
	[Serializable]
	private sealed class LabelMod
	{
		[HideInInspector]
		public string TransformName;

		public bool IsLocalised = true;

		[UILocalisation]
		public string LabelTextLocalised;

		public string LabelText;

		public bool ModifyStyle;

		[LabelStyle]
		public int Style;
	}

	[Serializable]
	private sealed class SpriteMod
	{
		public string TransformName;

		public bool ModifyColor;

		public Color Color;

		public bool ModifyGradient;

		public Color GradientTop;

		public Color GradientBottom;

		public bool ModifySprite;

		public string SpriteName;
	}

	[SerializeField]
	[HideInInspector]
	private LabelMod[] m_LabelMods;

	[HideInInspector]
	[SerializeField]
	private SpriteMod[] m_SpriteMods;

	public override void UpdateInstance()
	{
		for (int i = 0; i < m_LabelMods.Length; i++)
		{
			LabelMod labelMod = m_LabelMods[i];
			// An entry with no name cannot match any label, so it is reported with the placeholder
			// and prefab names and skipped.
			if (string.IsNullOrEmpty(labelMod.TransformName))
			{
				Debug.LogError(string.Format("SimpleUI: In {0}, {1}'s UILabelMod has no TransformName. Re-add the SimpleUIPlaceholder away from your UILabels, or manually delete this element in the array.", base.name, base.Prefab.name), base.gameObject);
				continue;
			}
			// Matches by GameObject name and returns the first hit; null means the name is not in
			// the prefab's customisable labels.
			UILabel uILabel = base.Instance.FindCustomisableLabel(labelMod.TransformName);
			if (uILabel == null)
			{
				Debug.LogError(string.Format("SimpleUI: Cannot find UILabel called {0} in {1}'s Customisable UILabels. Either remove this element from the list and rename the LabelTextMods, or rename one of the CustomiseableLabels.", labelMod.TransformName, base.Prefab.name), base.gameObject);
				continue;
			}
			ApplyMod(labelMod, uILabel);
		}
		for (int j = 0; j < m_SpriteMods.Length; j++)
		{
			SpriteMod spriteMod = m_SpriteMods[j];
			if (string.IsNullOrEmpty(spriteMod.TransformName))
			{
				Debug.LogError(string.Format("SimpleUI: In {0}, {1}'s UISpriteMod has no TransformName. Re-add the SimpleUIPlaceholder away from your UISprites, or manually delete this element in the array.", base.name, base.Prefab.name), base.gameObject);
				continue;
			}
			UISprite uISprite = base.Instance.FindCustomisableSprite(spriteMod.TransformName);
			if (uISprite == null)
			{
				Debug.LogError(string.Format("SimpleUI: Cannot find UISprite called {0} in {1}'s Customisable UISprites. Either remove this element from the list and rename the SpriteMods, or rename one of the CustomisableSprites.", spriteMod.TransformName, base.Prefab.name), base.gameObject);
				continue;
			}
			ApplyMod(spriteMod, uISprite);
		}
	}

	private void ApplyMod(LabelMod labelMod, UILabel modLabel)
	{
		// Either branch overwrites the label text; with IsLocalised the stored string is a key
		// resolved through LocalisationManager.
		if (labelMod.IsLocalised)
		{
			modLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(labelMod.LabelTextLocalised);
		}
		else
		{
			modLabel.text = labelMod.LabelText;
		}
		// Any UILocalisation on the label gets m_notLocalised set once the text has been written
		// here.
		UILocalisation component = modLabel.GetComponent<UILocalisation>();
		if ((bool)component)
		{
			component.m_notLocalised = true;
		}
		if (!labelMod.ModifyStyle)
		{
			return;
		}
		// Style is used directly as an index into m_LabelStylesList, so it must lie within that
		// list's range.
		UIStyleManager.UILabelStyleSettings uILabelStyleSettings = SingletonMonoBehaviour<UIStyleManager>.Instance.m_LabelStylesList[labelMod.Style];
		SingletonMonoBehaviour<UIStyleManager>.Instance.ApplyStyle(uILabelStyleSettings, modLabel);
	}

	private void ApplyMod(SpriteMod spriteMod, UISprite modSprite)
	{
		// Colour and gradient are applied before the sprite swap, so they stay applied even if the
		// atlas lookup below fails.
		if (spriteMod.ModifyColor)
		{
			modSprite.color = spriteMod.Color;
		}
		if (spriteMod.ModifyGradient)
		{
			modSprite.gradientTop = spriteMod.GradientTop;
			modSprite.gradientBottom = spriteMod.GradientBottom;
			modSprite.applyGradient = true;
		}
		if (spriteMod.ModifySprite)
		{
			// The atlas is found from the sprite name; if no atlas holds it, the sprite keeps its
			// current atlas and sprite name.
			UIAtlas uIAtlas = SingletonMonoBehaviour<global::UI>.Instance.FindSpriteAtlas(spriteMod.SpriteName);
			if (uIAtlas == null)
			{
				Debug.LogError(string.Format("SimpleUI: In {0}, cannot find sprite {1} for UISpriteMod.", base.name, spriteMod.SpriteName), base.gameObject);
				return;
			}
			modSprite.atlas = uIAtlas;
			modSprite.spriteName = spriteMod.SpriteName;
		}
	}
}
