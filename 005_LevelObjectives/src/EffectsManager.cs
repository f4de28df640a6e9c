/*
 * Drives camera fog, bloom and background from named effect states. DoEffect either applies a
 * state at once or, given a nonzero trigger range, snapshots the current and target states and
 * lets LateUpdate blend them each frame. Most values follow the player's Z distance past a start
 * point, while bloom follows a countdown timer. Once the distance fraction reaches 1 and the timer
 * hits 0, the target becomes the current effect. During a transition m_CurrentEffect is the
 * working state that is rewritten and applied every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityStandardAssets.ImageEffects;

public class EffectsManager : SingletonMonoBehaviour<EffectsManager>, ValidationUtility.IValidatable
{
	[FormerlySerializedAs("m_Camera")]
	public Camera m_MainCamera;

	public GameObject m_SkyCameraRoot;

	public Texture2D m_GradientTexture;

	[FormerlySerializedAs("m_Settings")]
	public List<EffectsState> m_EffectStates;

	public bool useHSBColorLerp = true;

	/// <summary>
	/// Seconds left in the bloom blend; LateUpdate counts it down to 0.
	/// </summary>
	private float m_BloomLerpTime = 1f;

	/// <summary>
	/// Reciprocal of the starting bloom time, which turns the remaining time into a 0 to 1
	/// fraction.
	/// </summary>
	private float m_BloomLerpTimeMultiplier;

	/// <summary>
	/// Player Z at which the distance-driven blend begins; m_TransitionRange is the Z distance over
	/// which it goes from 0 to 1.
	/// </summary>
	private float m_TransitionStart = 1f;

	private float m_TransitionRange;

	private float m_BloomTriggerDuration = 0.1f;

	private TransitionData m_ActiveTransition;

	private bool m_BloomActive;

	/// <summary>
	/// Set in Start and disabled there until a state is applied. It stays null when the camera or
	/// component is missing, and bloom settings are then skipped.
	/// </summary>
	private BloomOptimized cachedBloomComponent;

	[NonSerialized]
	private EffectsState m_CurrentTargetState;

	/// <summary>
	/// Snapshot of the effect at the moment the transition began. It is the fixed start of the
	/// blend while m_CurrentEffect keeps changing.
	/// </summary>
	[NonSerialized]
	private EffectsState m_CurrentEffectState;

	[SerializeField]
	private EffectsState m_CurrentEffect;

	[NonSerialized]
	public bool editMode;

	public EffectsState CurrentEffect
	{
		get
		{
			return m_CurrentEffect;
		}
	}

	private void Start()
	{
		if (m_MainCamera != null)
		{
			cachedBloomComponent = m_MainCamera.GetComponent<BloomOptimized>();
			if (cachedBloomComponent != null)
			{
				cachedBloomComponent.enabled = false;
			}
		}
	}

	void ValidationUtility.IValidatable.RunValidation()
	{
	}

	public bool IsTransitioning()
	{
		return m_CurrentTargetState != null;
	}

	private void LateUpdate()
	{
		if (m_CurrentTargetState != null)
		{
			m_BloomLerpTime -= Time.deltaTime;
			if (m_BloomLerpTime < 0f)
			{
				m_BloomLerpTime = 0f;
			}
			// Example: with the start at Z 100, a range of 50 and the player at Z 125, t is 0.5.
			// Before the start point, t clamps to 0.
			float distancePastStart = SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelTransform.position.z - m_TransitionStart;
			float t = Mathf.Clamp01(distancePastStart / m_TransitionRange);
			// The remaining time times the multiplier runs from 1 down to 0, so bloomLerp rises
			// from 0 to 1 before the target's BloomCurve reshapes it. Example: a 2 s bloom with
			// 0.5 s left gives 0.75.
			float bloomLerp = 1f - m_BloomLerpTime * m_BloomLerpTimeMultiplier;
			bloomLerp = m_CurrentTargetState.BloomCurve.Evaluate(bloomLerp);
			m_CurrentEffect.Lerp(m_CurrentEffectState, m_CurrentTargetState, t, bloomLerp, useHSBColorLerp);
			m_CurrentEffect.ApplyLerped(m_SkyCameraRoot, cachedBloomComponent, m_GradientTexture);
			// Both the distance and the timer must be done. The target copy itself then becomes
			// m_CurrentEffect, and both snapshots are dropped.
			if (m_BloomLerpTime == 0f && t >= 1f)
			{
				m_CurrentEffect = m_CurrentTargetState;
				m_CurrentTargetState = null;
				m_CurrentEffectState = null;
			}
		}
		// In edit mode the current effect is applied again each frame, whether or not a transition
		// also applied it this frame.
		if (editMode)
		{
			m_CurrentEffect.ApplyLerped(m_SkyCameraRoot, cachedBloomComponent, m_GradientTexture);
		}
	}

	/// <summary>
	/// Scans the context entries from last to first and returns the first one that names a
	/// configured state, so later entries win; returns null when none match.
	/// </summary>
	public string FindZoneName(ResourceMan.Context contextZone)
	{
		int count = contextZone.count;
		while (--count >= 0)
		{
			for (int i = 0; i < m_EffectStates.Count; i++)
			{
				if (m_EffectStates[i].effectName == contextZone[count])
				{
					return contextZone[count];
				}
			}
		}
		return null;
	}

	public EffectsState FindEffectsState(string name)
	{
		for (int i = 0; i < m_EffectStates.Count; i++)
		{
			if (m_EffectStates[i].effectName == name)
			{
				return m_EffectStates[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Unknown names are logged and otherwise ignored.
	/// </summary>
	public void DoEffect(string name, TransitionData transition = null, bool forceRefresh = false, float triggerRange = 0f, float triggerOffset = 0f)
	{
		EffectsState effectsState = FindEffectsState(name);
		if (effectsState != null)
		{
			DoEffect(effectsState, transition, forceRefresh, triggerRange, triggerOffset);
		}
		else
		{
			DebugUtil.LogError("Effect state not found in EffectsManager: " + name);
		}
	}

	public void DoEffect(EffectsState newState, TransitionData transition, bool forceRefresh = false, float triggerRange = 0f, float triggerOffset = 0f)
	{
		MoonBug.Log(string.Format("NEW EFFECTS: '{0}' triggered at distance {1}", newState.effectName, SingletonMonoBehaviour<PlayerController>.Instance.DistanceUnscaled));
		// Any running transition is cancelled first, so a state with renderChange false stops a
		// blend and leaves m_CurrentEffect where the blend left it.
		m_CurrentTargetState = null;
		if (newState.renderChange)
		{
			// With a zero range, or with no current effect to blend from, a copy of the new state
			// is applied immediately and all transition data is reset.
			if (m_CurrentEffect == null || Mathf.Approximately(triggerRange, 0f))
			{
				m_CurrentEffect = new EffectsState();
				m_CurrentEffect.CopyFrom(newState);
				m_CurrentEffect.ApplyLerped(m_SkyCameraRoot, cachedBloomComponent, m_GradientTexture);
				m_CurrentEffectState = null;
				m_CurrentTargetState = null;
				m_BloomActive = false;
				m_BloomLerpTime = 0f;
				m_ActiveTransition = null;
				m_TransitionStart = (m_TransitionRange = 0f);
			}
			else
			{
				// Both ends are copies, so the blend never writes into the states configured in
				// m_EffectStates.
				m_CurrentTargetState = new EffectsState();
				m_CurrentTargetState.CopyFrom(newState);
				m_CurrentEffectState = new EffectsState();
				m_CurrentEffectState.CopyFrom(m_CurrentEffect);
				// The bloom duration comes from the outgoing state's bloomTime, floored at 0.001 s
				// so the reciprocal stays finite. The curve used in LateUpdate comes from the
				// target.
				m_BloomLerpTime = Mathf.Max(0.001f, m_CurrentEffectState.bloomTime);
				m_BloomLerpTimeMultiplier = 1f / m_BloomLerpTime;
				// The blend begins triggerOffset units beyond the player's current Z.
				m_TransitionStart = SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelTransform.position.z + triggerOffset;
				m_ActiveTransition = transition;
				m_TransitionRange = triggerRange;
				m_BloomActive = true;
			}
		}
	}

	public float GetMaxDrawDistance()
	{
		return m_CurrentEffect.fog2End;
	}

	/// <summary>
	/// Collects each distinct tint name across all configured states, in the order first seen.
	/// </summary>
	public List<string> ListAllMaterialTintNames()
	{
		List<string> tintNames = new List<string>();
		for (int i = 0; i < m_EffectStates.Count; i++)
		{
			EffectsState effectsState = m_EffectStates[i];
			for (int j = 0; j < effectsState.MaterialTints.Length; j++)
			{
				if (!tintNames.Contains(effectsState.MaterialTints[j].Name))
				{
					tintNames.Add(effectsState.MaterialTints[j].Name);
				}
			}
		}
		return tintNames;
	}
}
