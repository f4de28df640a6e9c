/*
 * Drives a forward and a reverse animation state for a ramp and crossfades them with one shared
 * weight. BeginState must run first, since the other public members except ResetAnimations use the
 * states it stores. EndState rewinds both states and stops three perks.
 */
using UnityEngine;

public abstract class QuarterPipeState : ScriptableObject
{
	public bool AllowTransfer;
	public bool IsTransfering;
	AnimationManager m_animationManager;
	AnimationState m_animState;
	AnimationState m_animStateReverse;
	protected QuarterPipeState ()
	{
	}
	
	public float NormalizedTime
	{
		get { return m_animState.normalizedTime; }
	}
	
	public float ReverseNormalizedTime
	{
		get { return m_animStateReverse.normalizedTime; }
	}
	
	public virtual void BeginState (AnimationManager _m, AnimationClip _a, AnimationClip _r)
	{
		m_animationManager = _m;
		m_animState = m_animationManager.GetAnimationState (_a.name);
		m_animStateReverse = m_animationManager.GetAnimationState (_r.name);
	}
	
	public virtual void EndState ()
	{
		Rewind ();
		DisablePerks ();
	}
	
	public void PlayAnimations (float startTime)
	{
		m_animState.time = startTime;
		m_animState.enabled = true;
		// Both states go on layer 10 and hold their last frame instead of looping or stopping.
		m_animState.layer = 10;
		m_animState.wrapMode = WrapMode.ClampForever;
		m_animStateReverse.time = startTime;
		m_animStateReverse.enabled = true;
		m_animStateReverse.layer = 10;
		m_animStateReverse.wrapMode = WrapMode.ClampForever;
	}
	
	public void SetWeightsAndSpeeds (float masterWeight, float weight, float speed)
	{
		// One master weight is split between the two states: masterWeight 1 and weight 0.3 give
		// forward 0.3 and reverse 0.7.
		m_animState.weight = masterWeight * weight;
		m_animStateReverse.weight = masterWeight * (1.0f - weight);
		m_animState.speed = speed;
		m_animStateReverse.speed = speed;
	}
	
	public void ResetAnimations ()
	{
		// The null checks let this run before BeginState has been called.
		if (m_animState != null) {
			m_animState.normalizedTime = 0.0f;
			m_animState.enabled = false;
		}
		if (m_animStateReverse != null) {
			m_animStateReverse.normalizedTime = 0.0f;
			m_animStateReverse.enabled = false;
		}
	}
	
	void Rewind ()
	{
		m_animState.normalizedTime = 0.0f;
		m_animStateReverse.normalizedTime = 0.0f;
		// Sampling while both states sit at time zero with a small nonzero weight applies their
		// start pose before they are disabled.
		m_animState.weight = 0.01f;
		m_animStateReverse.weight = 0.01f;
		m_animationManager.m_Animation.Sample ();
		m_animState.enabled = false;
		m_animStateReverse.enabled = false;
	}
	
	void DisablePerks ()
	{
		PerkController.Instance.StopPerk (typeof(Perk_UpUpAndAway));
		PerkController.Instance.StopPerk (typeof(Perk_Sensei));
		PerkController.Instance.StopPerk (typeof(Perk_Tricky));
	}
}
