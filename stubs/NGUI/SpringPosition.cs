// Stand-in for NGUI's SpringPosition: springs an object towards a position frame by frame, then calls onFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	/// <summary>
	/// The spring whose onFinished is running.
	/// </summary>

	static public SpringPosition current;

	public Vector3 target = Vector3.zero;

	public float strength = 10f;

	public bool worldSpace = false;

	public bool ignoreTimeScale = false;

	/// <summary>
	/// Whether the scroll view above updates its scroll bars as the object moves.
	/// </summary>

	public bool updateScrollView = false;

	public delegate void OnFinished();

	public OnFinished onFinished;

	[SerializeField] GameObject eventReceiver = null;
	[SerializeField] public string callWhenFinished;

	Transform mTrans;
	float mThreshold = 0f;
	UIScrollView mSv;

	void Start ()
	{
		mTrans = transform;
		if (updateScrollView) mSv = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	/// <summary>
	/// One step of the spring; within a thousandth of the starting distance it lands and stops.
	/// </summary>

	void Update ()
	{
		if (mTrans == null) Start();

		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;

		if (worldSpace)
		{
			if (mThreshold == 0f) mThreshold = (target - mTrans.position).sqrMagnitude * 0.001f;
			mTrans.position = NGUIMath.SpringLerp(mTrans.position, target, strength, delta);

			if (mThreshold >= (target - mTrans.position).sqrMagnitude)
			{
				mTrans.position = target;
				NotifyListeners();
				enabled = false;
			}
		}
		else
		{
			if (mThreshold == 0f) mThreshold = (target - mTrans.localPosition).sqrMagnitude * 0.00001f;
			mTrans.localPosition = NGUIMath.SpringLerp(mTrans.localPosition, target, strength, delta);

			if (mThreshold >= (target - mTrans.localPosition).sqrMagnitude)
			{
				mTrans.localPosition = target;
				NotifyListeners();
				enabled = false;
			}
		}

		if (mSv != null) mSv.UpdateScrollbars(true);
	}

	void NotifyListeners ()
	{
		current = this;

		if (onFinished != null) onFinished();

		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);

		current = null;
	}

	/// <summary>
	/// Starts the object's spring (added when missing) towards the position, clearing onFinished.
	/// </summary>

	static public SpringPosition Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;

		if (!sp.enabled)
		{
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
