// Stand-in for NGUI's SpringPanel: springs a panel towards a local position frame by frame, moving its clip offset the other way, then calls onFinished.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	/// <summary>
	/// The spring whose onFinished is running.
	/// </summary>

	static public SpringPanel current;

	public Vector3 target = Vector3.zero;

	public float strength = 10f;

	public delegate void OnFinished();

	public OnFinished onFinished;

	UIPanel mPanel;
	Transform mTrans;
	UIScrollView mDrag;

	void Start ()
	{
		mPanel = GetComponent<UIPanel>();
		mDrag = GetComponent<UIScrollView>();
		mTrans = transform;
	}

	void Update ()
	{
		AdvanceTowardsPosition();
	}

	/// <summary>
	/// One step of the spring on unscaled time; close enough, it lands on the target and stops.
	/// </summary>

	protected virtual void AdvanceTowardsPosition ()
	{
		if (mTrans == null) Start();

		float delta = RealTime.deltaTime;

		bool trigger = false;
		Vector3 before = mTrans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(mTrans.localPosition, target, strength, delta);

		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
			trigger = true;
		}
		mTrans.localPosition = after;

		Vector3 offset = after - before;
		Vector2 cr = mPanel.clipOffset;
		cr.x -= offset.x;
		cr.y -= offset.y;
		mPanel.clipOffset = cr;

		if (mDrag != null) mDrag.UpdateScrollbars(false);

		if (trigger && onFinished != null)
		{
			current = this;
			onFinished();
			current = null;
		}
	}

	/// <summary>
	/// Starts the object's spring (added when missing) towards the position, clearing onFinished.
	/// </summary>

	static public SpringPanel Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
