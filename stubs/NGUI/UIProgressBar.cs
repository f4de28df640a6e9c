// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 shown as its foreground widget's fill, with onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	/// <summary>
	/// The bar whose onChange delegates are running.
	/// </summary>

	static public UIProgressBar current;

	public delegate void OnDragFinished();

	public OnDragFinished onDragFinished;

	public Transform thumb;

	[HideInInspector][SerializeField] protected UIWidget mBG;
	[HideInInspector][SerializeField] protected UIWidget mFG;
	[HideInInspector][SerializeField] protected float mValue = 1f;
	[HideInInspector][SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	[System.NonSerialized] protected bool mStarted = false;

	/// <summary>
	/// The number of steps the value snaps to; 0 or 1 for none.
	/// </summary>

	public int numberOfSteps = 0;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget { get { return mFG; } set { if (mFG != value) { mFG = value; ForceUpdate(); } } }

	public UIWidget backgroundWidget { get { return mBG; } set { if (mBG != value) { mBG = value; ForceUpdate(); } } }

	public FillDirection fillDirection
	{
		get { return mFill; }
		set
		{
			if (mFill != value)
			{
				mFill = value;
				if (mStarted) ForceUpdate();
			}
		}
	}

	/// <summary>
	/// The value from 0 to 1, snapped to the steps; setting it runs onChange once the bar has started.
	/// </summary>

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			Set(value);
		}
	}

	public float alpha
	{
		get
		{
			if (mFG != null) return mFG.alpha;
			if (mBG != null) return mBG.alpha;
			return 1f;
		}
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;

			if (thumb != null)
			{
				UIWidget w = thumb.GetComponent<UIWidget>();
				if (w != null) w.alpha = value;
			}
		}
	}

	protected bool isHorizontal { get { return (mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft); } }

	protected bool isInverted { get { return (mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom); } }

	public void Set (float val, bool notify = true)
	{
		val = Mathf.Clamp01(val);

		if (mValue != val)
		{
			float before = value;
			mValue = val;

			if (mStarted && before != value)
			{
				if (notify && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
				{
					current = this;
					EventDelegate.Execute(onChange);
					current = null;
				}
			}
			ForceUpdate();
		}
	}

	protected void Start ()
	{
		mStarted = true;
		OnStart();

		if (current == null && onChange != null)
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
		ForceUpdate();
	}

	protected virtual void OnStart () { }

	/// <summary>
	/// Shows the value: a Filled sprite's fill amount, otherwise the foreground's draw region.
	/// </summary>

	public virtual void ForceUpdate ()
	{
		if (mFG != null)
		{
			UIBasicSprite sprite = mFG as UIBasicSprite;

			if (isHorizontal)
			{
				if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
				{
					if (sprite.fillDirection == UIBasicSprite.FillDirection.Horizontal ||
						sprite.fillDirection == UIBasicSprite.FillDirection.Vertical)
					{
						sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
						sprite.invert = isInverted;
					}
					sprite.fillAmount = value;
				}
				else
				{
					mFG.drawRegion = isInverted ?
						new Vector4(1f - value, 0f, 1f, 1f) :
						new Vector4(0f, 0f, value, 1f);
					mFG.enabled = value > 0.001f;
				}
			}
			else if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
			{
				if (sprite.fillDirection == UIBasicSprite.FillDirection.Horizontal ||
					sprite.fillDirection == UIBasicSprite.FillDirection.Vertical)
				{
					sprite.fillDirection = UIBasicSprite.FillDirection.Vertical;
					sprite.invert = isInverted;
				}
				sprite.fillAmount = value;
			}
			else
			{
				mFG.drawRegion = isInverted ?
					new Vector4(0f, 1f - value, 1f, 1f) :
					new Vector4(0f, 0f, 1f, value);
				mFG.enabled = value > 0.001f;
			}
		}

		if (thumb != null && (mFG != null || mBG != null))
		{
			Vector3[] corners = (mFG != null) ? mFG.localCorners : mBG.localCorners;
			Transform t = (mFG != null) ? mFG.cachedTransform : mBG.cachedTransform;

			if (isHorizontal)
			{
				Vector3 v0 = Vector3.Lerp(corners[0], corners[1], 0.5f);
				Vector3 v1 = Vector3.Lerp(corners[2], corners[3], 0.5f);
				thumb.position = t.TransformPoint(Vector3.Lerp(v0, v1, isInverted ? 1f - value : value));
			}
			else
			{
				Vector3 v0 = Vector3.Lerp(corners[0], corners[3], 0.5f);
				Vector3 v1 = Vector3.Lerp(corners[1], corners[2], 0.5f);
				thumb.position = t.TransformPoint(Vector3.Lerp(v0, v1, isInverted ? 1f - value : value));
			}
		}
	}
}
