/*
 * Plays a preset show or hide animation on any transform by starting position, rotation and scale
 * tweens from one of two serialized presets, chosen per call.
 */
using System;
using UnityEngine;

public class TargetController : SingletonMonoBehaviour<TargetController>
{
	[Serializable]
	public class TweenAnimation
	{
		[SerializeField] FFTweenPosition m_TweenPosition;
		[SerializeField] FFTweenRotation m_TweenRotation;
		[SerializeField] FFTweenScale m_TweenScale;
		public FFTweenPosition tweenPosition {
			get {
				return m_TweenPosition;
			}
		}

		public FFTweenRotation tweenRotation {
			get {
				return m_TweenRotation;
			}
		}

		public FFTweenScale tweenScale {
			get {
				return m_TweenScale;
			}
		}

		public void Validate() {
		}
	}

	public enum TargetAnimation
	{
		Show,
		Hide
	}

	[SerializeField] TweenAnimation m_AnimateShow;
	[SerializeField] TweenAnimation m_AnimateHide;
	public override void Awake() {
		base.Awake();
		m_AnimateShow.Validate();
		m_AnimateHide.Validate();
	}

	/// <summary>
	/// With d true, every tween already registered on b is dropped first so the new ones don't
	/// compete with earlier ones; with d false that deregistration runs after the three tweens
	/// start.
	/// </summary>
	public void Set(TargetController.TargetAnimation a, Transform b, bool d) {
		TargetController.TweenAnimation e = null;
		switch (a) {
			case TargetController.TargetAnimation.Show:
				e = m_AnimateShow;
				break;
			case TargetController.TargetAnimation.Hide:
				e = m_AnimateHide;
				break;
			// Reached only for a value cast outside the two enum members; e stays null and nothing
			// is tweened.
			default:
				Debug.LogError(jf.axu(375682744));
				break;
		}

		if (e != null) {
			if (d) {
				SingletonMonoBehaviour<FFTweenManager>.Instance.DeregisterTweenAll(b);
			}

			FFTweenPosition.TweenPosition(b, e.tweenPosition);
			FFTweenRotation.TweenRotation(b, e.tweenRotation);
			FFTweenScale.TweenScale(b, e.tweenScale);
			if (!d) {
				SingletonMonoBehaviour<FFTweenManager>.Instance.DeregisterTweenAll(b);
			}
		}
	}
}
