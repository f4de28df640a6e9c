/*
 * Static helpers for NGUI tweens, widget and panel depths, scroll views and sprite sizing, plus
 * generic counters that animate a displayed score toward a target. The two SetDepthFromParent
 * overloads work as a pair: the first places a widget just above its nearest enabled ancestor, and
 * the second renumbers all descendants depth-first after it. The scroll helpers move a panel and
 * shift its clipOffset by the opposite amount, so the clip area stays put while the content moves.
 * The score updaters need Update called every frame to advance.
 */
using System;
using System.Linq;
using UnityEngine;

public static class UIUtil 
{
	/// <summary>
	/// Only Style.Once tweens count, ranked by delay plus duration; ties keep the earlier one, and
	/// null comes back when none qualifies. Example: A (0.2 + 0.5 = 0.7) and C (0 + 1 = 1) give C.
	/// </summary>
	public static UITweener GetMaxTimeTween(UITweener[] tweens)
	{
		UITweener tween = null;
		float time = 0;
		UITweener maxTween = null;
		float maxTime = 0;
		if (tweens != null && tweens.Length > 0)
		{
			for (int i = 0; i < tweens.Length; i++)
			{
				tween = tweens[i];
				if (tween.style == UITweener.Style.Once)
				{
					time = tween.delay + tween.duration;
					if (time > maxTime)
					{
						maxTween = tween;
						maxTime = time;
					}
				}
			}
		}
		return maxTween;
	}

	public static UITweener GetMaxTimeTween(GameObject go)
	{
		// The true argument includes tweens on inactive children.
		return GetMaxTimeTween(go.GetComponentsInChildren<UITweener>(true));
	}

	public static void DisableAllTweens(GameObject go)
	{
		// Without includeInactive, tweens on inactive children are left as they are.
		UITweener[] components =  go.GetComponentsInChildren<UITweener>();
		foreach (UITweener tween in components)
		{
			tween.enabled = false;
		}
	}

	private static void DisableTweenTypeWithDifferentGroup(GameObject go, Type t, int group)
	{
		// Checks this object only and matches the exact runtime type, so another tween of the same
		// kind on a different group is stopped and cannot fight the one just started.
		UITweener[] components =  go.GetComponents<UITweener>();
		foreach (UITweener tween in components)
		{
			if (tween.tweenGroup != group && t == tween.GetType())
			{
				tween.enabled = false;
			}
		}
	}

	public static void PlayTweenGroup(GameObject go, int group)
	{
		UITweener[] components =  go.GetComponentsInChildren<UITweener>();
		foreach (UITweener tween in components)
		{
			if (tween.tweenGroup == group)
			{
				// Rewinding first makes the group restart from its start state even if it already
				// played.
				tween.ResetToBeginning();
				tween.PlayForward();
				DisableTweenTypeWithDifferentGroup(tween.gameObject, tween.GetType(), group);
			}
		}
	}
	
	public static void SetDepthFromParent(UIWidget widget, int additionalOffset = 0)
	{
        // Searches upward from this object, skipping the widget itself; widgets[0] is the nearest
        // enabled widget above it. When none is found, nothing changes.
        UIWidget[] widgets = widget.GetComponentsInParent<UIWidget>(true).Where(x => x.enabled && x != widget).ToArray();
		if (widgets.Length > 0)
		{
			widget.depth = widgets[0].depth + 1 + additionalOffset;
			SetDepthFromParent (widget, widget.transform);
		}
	}


	/// <summary>
	/// Numbers descendants depth-first and returns the next unused depth. Children without a widget
	/// are walked through with the running depth passed as an offset, so their widgets continue the
	/// count. Example: parent depth 10 with widget children A (holding widget A1) and B gives A=11,
	/// A1=12, B=13 and returns 14.
	/// </summary>
	public static int SetDepthFromParent(UIWidget widget, Transform transform, int additionalOffset = 0)
	{
		int runningDepth = widget.depth + 1 + additionalOffset;
		int maxDepth = runningDepth;
		
		UIWidget childWidget;
		for(int i = 0; i < transform.childCount; i++)
		{
			Transform childTransform = transform.GetChild(i);
			childWidget = childTransform.GetComponent<UIWidget>();
			
			if (childWidget)
			{
				childWidget.depth = runningDepth;
				runningDepth++;
				
				maxDepth = SetDepthFromParent(childWidget, childTransform);
				runningDepth = maxDepth;
			}
			else
			{
				maxDepth = SetDepthFromParent(widget, childTransform, runningDepth - widget.depth - 1);
				runningDepth = maxDepth;
			}
		}
		return maxDepth;
	}
	
	/// <summary>
	/// Sets the widget's depth, then renumbers its descendants from newDepth + 1; the return value
	/// is the next free depth.
	/// </summary>
	public static int SetDepthRecursive(UIWidget widget, int newDepth)
	{
		widget.depth = newDepth;
		return SetDepthFromParent(widget, widget.transform);
	}
	
	public static void SetLayerRecursive(GameObject parent_go, int layer)
	{
		// Walks the transform hierarchy, so inactive children are changed too.
		parent_go.layer = layer;
		for (int i = 0; i < parent_go.transform.childCount; i++)
		{
			Transform childTransform = parent_go.transform.GetChild(i);
			SetLayerRecursive(childTransform.gameObject, layer);
		}
	}
	
	public static void PlayTweens(GameObject go, bool isBroadcast)
	{
		if (isBroadcast)
		{
			// DontRequireReceiver stops Unity from logging an error when no component handles the
			// message; rewinding before PlayForward restarts each tween from its start.
			go.BroadcastMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
			go.BroadcastMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage("ResetToBeginning", SendMessageOptions.DontRequireReceiver);
			go.SendMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
		}
	}

	public static void PlayTweens(UITweener[] tweeners)
	{
		for (int i = 0; i < tweeners.Length; i++)
		{
			tweeners[i].ResetToBeginning();
			tweeners[i].PlayForward();
		}
	}
	
	public static void FinishTweens(UITweener[] tweeners)
	{
		for (int i = 0; i < tweeners.Length; i++)
		{
			if( tweeners[i] != null && tweeners[i].style == UITweener.Style.Once )
			{
				// Sampling at factor 1 snaps the tween to its end state before it is stopped; null
				// entries and non-Once tweens are skipped.
				tweeners[i].Sample(1f, true);
				tweeners[i].enabled = false;
			}
		}
	}
	
	public static void ResetDisableTweens(UITweener[] tweeners)
	{
		for (int i = 0; i < tweeners.Length; i++)
		{
			tweeners[i].ResetToBeginning();
			tweeners[i].enabled = false;
		}
	}
	
	public static void CenterOnChildInstant(UIPanel panel, UIScrollView scrollView, Transform center)
	{
		// Only clipped panels are moved; otherwise nothing happens.
		if (panel != null && scrollView != null && center != null && panel.clipping != UIDrawCall.Clipping.None) {
			// Panel offset that brings the target to the panel's origin; a locked axis keeps its
			// current value.
			Vector3 vector = -panel.cachedTransform.InverseTransformPoint(center.position);
			if (!scrollView.canMoveHorizontally)
			{
				vector.x = panel.cachedTransform.localPosition.x;
			}
			if (!scrollView.canMoveVertically)
			{
				vector.y = panel.cachedTransform.localPosition.y;
			}
			// An active spring would keep animating the panel back, so it is switched off before
			// the jump.
			SpringPanel component = panel.cachedGameObject.GetComponent<SpringPanel>();
			if (component != null)
			{
				component.enabled = false;
			}
			// The clip offset moves opposite to the panel, keeping the clip region fixed on screen
			// while the content shifts; RestrictWithinBounds then clamps instantly.
			Vector3 a = vector - (Vector3)panel.cachedTransform.localPosition;
			Vector2 clipOffset = panel.clipOffset;
			clipOffset.x -= a.x;
			clipOffset.y -= a.y;
			panel.clipOffset = clipOffset;
			panel.cachedTransform.localPosition = vector;
			scrollView.RestrictWithinBounds(true, scrollView.canMoveHorizontally, scrollView.canMoveVertically);
		}
	}

	public enum EPageDirection
	{
		/// <summary>
		/// Used as the sign of the page step in PageUpDownScrollView.
		/// </summary>
		PageUp = 1,
		PageDown = -1,
	}
	
	internal static void SetChildPanelDepths(UIPanel panel, int move)
	{
		// The result also includes the panel itself, so its depth shifts by move as well.
		UIPanel[] childPanels = panel.GetComponentsInChildren<UIPanel>();
		for (int i = 0; i < childPanels.Length; i++)
		{
			childPanels[i].depth = childPanels[i].depth + move;
		}
	}
	
	/// <summary>
	/// Returns true only after moving the panel one visible height. Example: height 400 with
	/// PageDown lowers constrain.y to -400, so localPosition.y rises by 400 and clipOffset.y drops
	/// by 400.
	/// </summary>
	public static bool PageUpDownScrollView(EPageDirection pageDirection, UIScrollView scrollView)
	{
		float min_y, max_y;
		UIWidget[] allWidgets;
		
		Vector3[] corners = scrollView.panel.localCorners;
        float availableHeight = corners[2].y - corners[0].y;
		
		allWidgets = scrollView.transform.GetComponentsInChildren<UIWidget>();
		min_y = float.MaxValue;
		max_y = float.MinValue;
		// Vertical extent of every widget under the scroll view, measured in the panel's space.
		for(int i = 0, wc = allWidgets.Length; i < wc; ++i)
		{
			Bounds bounds1 = allWidgets[i].CalculateBounds(scrollView.panel.cachedTransform);
			Vector3 max1 = bounds1.max;
			if (max1.y > max_y){
				Vector3 max2 = bounds1.max;
				max_y = max2.y;
			}
			Vector3 min1 = bounds1.min;
			if (min1.y < min_y){
				Vector3 min2 = bounds1.min;
				min_y = min2.y;
			}
		}
		
		float contentsHeight = max_y - min_y;
		
		if( contentsHeight < availableHeight ) // fits into 1 page
		{
			return false;
		}
		
		// Sum of the content's lowest and highest y plus the panel's local y; above zero, nothing
		// moves.
		float this_height = min_y + max_y;
		if( this_height + scrollView.panel.cachedTransform.localPosition.y > 0f ) // bounced
		{
			return false;
		}	
		
		Vector3 constrain = new Vector3(0f, availableHeight * (int)pageDirection, 0f);
		
		scrollView.panel.cachedTransform.localPosition -= constrain;
        Vector4 clipOffset = scrollView.panel.clipOffset;
        clipOffset.x += constrain.x;
        clipOffset.y += constrain.y;
        scrollView.panel.clipOffset = clipOffset;
		
		return true;
	}

	public enum UIImageFitStyle{
		FitWidth,
		FitHeight
	}
	
	public static void SetImageToBestFit(UIImageFitStyle style, float fitWidth, float fitHeight, UISprite sprite)
	{
		UISpriteData spriteData = sprite.GetAtlasSprite();
		
		if (spriteData == null)
		{
			return;
		}
		
		// Aspect includes padding, so trimmed sprites keep their full proportions.
		float imageAspect = (float)(spriteData.width + spriteData.paddingLeft + spriteData.paddingRight) / (float)(spriteData.height + spriteData.paddingTop + spriteData.paddingBottom);
		
		int potentialWidth = (int)(fitWidth * imageAspect);
		int potentialHeight = (int)(potentialWidth / imageAspect);
		
		// The int casts truncate. Example: aspect 2, fit 300×100 gives 600×300; too big and wider,
		// so width 300 and height 150; height still too big, so 100×200 is set as height 100,
		// width 200.
		if (potentialWidth > fitWidth || potentialHeight > fitHeight)
		{
			if (potentialWidth > potentialHeight)
			{
				potentialWidth = (int)fitWidth;
				potentialHeight = (int)(potentialWidth / imageAspect);
				if (potentialHeight > fitHeight)
				{
					potentialHeight = (int)fitHeight;
					potentialWidth = (int)(potentialHeight * imageAspect);
				}
			}
			else
			{
				potentialHeight = (int)fitHeight;
				potentialWidth = (int)(potentialHeight * imageAspect);
			}
		}
		
		sprite.height = potentialHeight;
		sprite.width = potentialWidth;
	}

	#region Timed Score Update
	public class TimedFloatScoreUpdate : TimedScoreUpdate<float>
	{
		public TimedFloatScoreUpdate(float Duration, float CurrentScore) : base(Duration, CurrentScore){}
		
		protected override float Lerp(float a, float b, float t)
		{
			return Mathf.Lerp(a,b,t);
		}
		
		public override void IncrementScore( float Amount)
		{
			// A new increment restarts the full timer from the value shown now, so overlapping
			// increments continue smoothly instead of jumping.
			_timeRemain = _timerDuration;
			_scoreTarget += Amount;
			_startScore = _currentScore;
		}
		
	}
	
	public class TimedIntScoreUpdate : TimedScoreUpdate<int>
	{
		public TimedIntScoreUpdate(float Duration, int CurrentScore) : base(Duration, CurrentScore){}
		
		protected override int Lerp(int a, int b, float t)
		{
			// The cast truncates toward zero, so a rising count shows the lower whole number until
			// it arrives.
			return (int)Mathf.Lerp((float)a,(float)b,t);
		}
		
		public override void IncrementScore(int Amount)
		{
			_timeRemain = _timerDuration;
			_scoreTarget += Amount;
			_startScore = _currentScore;
		}
	}
	
	public class TimedLongScoreUpdate : TimedScoreUpdate<long>
	{
		public TimedLongScoreUpdate(float Duration, long CurrentScore) : base(Duration, CurrentScore){}
		
		protected override long Lerp(long a, long b, float t)
		{
			// Works in double, so large long values are not rounded through a float as Mathf.Lerp
			// would.
			return a + (long)((double)(b-a) * t);
		}
		
		public override void IncrementScore(long Amount)
		{
			_timeRemain = _timerDuration;
			_scoreTarget += Amount;
			_startScore = _currentScore;
		}
	}
	
	public abstract class TimedScoreUpdate<T>
	{
		protected T _currentScore;
		protected T _startScore;
		protected T _scoreTarget;
		
		protected float _timeRemain;
		protected float _timerDuration;
		
		protected abstract T Lerp(T a, T b, float t);
		
		public abstract void IncrementScore(T Amount);
		
		public TimedScoreUpdate(float Duration, T CurrentScore)
		{
			_currentScore = CurrentScore;
			_timerDuration = Duration;
		}
		
		public bool IsComplete
		{
			// True before any increment, since the timer starts at zero.
			get { return _timeRemain <= 0.0f; }
		}
		
		public void Reset()
		{
			// The timer is not cleared, so an animation in progress keeps running toward the
			// default value.
			_currentScore = default(T);
			_startScore = default(T);
			_scoreTarget = default(T);
		}
		
		/// <summary>
		/// Sets start, target and current together, so the value jumps with no animation.
		/// </summary>
		public void SetCurrentScore(T value)
		{
			_currentScore = value;
			_scoreTarget = value;
			_startScore = value;
		}
		
		public T GetCurrentValue()
		{
			return _currentScore;
		}
		
		public float Duration{
			get{return _timerDuration;}
			set{_timerDuration = value;}
		}
		
		public void Update()
		{
			if(_timeRemain > 0)
			{
				_timeRemain -= Time.deltaTime;			// Number of seconds
				
				// Fraction of the duration elapsed. Example: duration 1, from 0 to 100, 0.25 s
				// gone gives 25.
				_currentScore = Lerp(_startScore, _scoreTarget, (_timerDuration - _timeRemain)/_timerDuration);

				if(_timeRemain <= 0)
				{
					// Overshooting the timer on the last frame still lands exactly on the target.
					_currentScore = _scoreTarget;
					_timeRemain = 0f;
				}	
			}
		}
	}
#endregion
}
