/*
 * Adds button setup to the label and sprite overrides. After the base overrides run, it appends
 * the serialized OnClick delegates to the instance's button and assigns a sound to each listed
 * trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIWidget)), ExecuteInEditMode]
public class UIPlaceholderButton : UIPlaceholder
{
	[Serializable]
	private sealed class SfxMod
	{
		public UIFFPlayPooledSound.Trigger Trigger;

		public FFPooledAudio.FFSoundMarker Sfx;
	}

	[Header("Button Modifications")]
	[SerializeField]
	private SfxMod[] m_ButtonSfxMods;

	[HideInInspector]
	[SerializeField]
	private List<EventDelegate> m_OnClick;

	public List<EventDelegate> OnClick
	{
		get
		{
			return m_OnClick;
		}
	}

	private UIPlaceholderButtonTarget TargetButton()
	{
		// The cast throws if the prefab's target is not a UIPlaceholderButtonTarget.
		return (UIPlaceholderButtonTarget)(object)base.Instance;
	}

	public override void UpdateInstance()
	{
		base.UpdateInstance();
		TargetButton().AddOnClick(OnClick);
		for (int i = 0; i < m_ButtonSfxMods.Length; i++)
		{
			TargetButton().SetSfx(m_ButtonSfxMods[i].Trigger, m_ButtonSfxMods[i].Sfx.Pool, m_ButtonSfxMods[i].Sfx.Sound);
		}
	}
}
