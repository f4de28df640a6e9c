using UnityEngine;

/// <summary>
/// Sits on a track trigger. When the player reaches it, the effects (fog, sky, bloom) blend to the
/// named effects state over the transition's length, starting m_TriggerOffset metres past the
/// player; a zero length switches at once.
/// </summary>
public class RenderTransition : MonoBehaviour
{
	[SerializeField]
	private string m_EffectName;

	[SerializeField]
	private TransitionData m_Transition;

	[SerializeField]
	private float m_TriggerOffset;

	public void TriggerTransition()
	{
		float range = m_Transition != null ? m_Transition.lengthMeters : 0f;
		SingletonMonoBehaviour<EffectsManager>.Instance.DoEffect(m_EffectName, m_Transition, false, range, m_TriggerOffset);
	}
}
