// Stand-in for NGUI's UICenterOnChild: springs the scroll view above so the child nearest its centre (or a chosen one) sits in the middle.
using System.Collections.Generic;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;

	/// <summary>
	/// How far a drag must go to move to the next page; 0 to always take the nearest child.
	/// </summary>

	public float nextPageThreshold = 0f;

	/// <summary>
	/// Called when the spring has reached the centred child.
	/// </summary>

	public SpringPanel.OnFinished onFinished;

	/// <summary>
	/// Called when a child is chosen to be centred.
	/// </summary>

	public OnCenterCallback onCenter;

	UIScrollView mScrollView;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void Start () { Recenter(); }

	void OnEnable () { if (mScrollView) { mScrollView.centerOnChild = this; Recenter(); } }

	void OnDisable () { if (mScrollView) mScrollView.centerOnChild = null; }

	void OnDragFinished () { if (enabled) Recenter(); }

	/// <summary>
	/// Centres the active child nearest the middle of the panel, allowing for the momentum.
	/// </summary>

	[ContextMenu("Execute")]
	public void Recenter ()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			else
			{
				mScrollView.centerOnChild = this;
				mScrollView.onDragFinished += OnDragFinished;
			}
		}
		if (mScrollView.panel == null) return;

		Transform trans = transform;
		if (trans.childCount == 0) return;

		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

		Vector3 pickingPoint = panelCenter - mScrollView.currentMomentum * (mScrollView.momentumAmount * 0.1f);
		mScrollView.currentMomentum = Vector3.zero;

		float min = float.MaxValue;
		Transform closest = null;
		int index = 0;
		int ignoredIndex = 0;

		for (int i = 0, imax = trans.childCount, ii = 0; i < imax; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			float sqrDist = Vector3.SqrMagnitude(t.position - pickingPoint);

			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
				index = i;
				ignoredIndex = ii;
			}
			++ii;
		}

		if (nextPageThreshold > 0f && UICamera.currentTouch != null)
		{
			if (mCenteredObject != null && mCenteredObject.transform == trans.GetChild(index))
			{
				Vector3 totalDelta = UICamera.currentTouch.totalDelta;
				totalDelta = transform.rotation * totalDelta;

				float delta = 0f;

				switch (mScrollView.movement)
				{
					case UIScrollView.Movement.Horizontal: delta = totalDelta.x; break;
					case UIScrollView.Movement.Vertical: delta = totalDelta.y; break;
					default: delta = totalDelta.magnitude; break;
				}

				if (Mathf.Abs(delta) > nextPageThreshold)
				{
					UIGrid grid = GetComponent<UIGrid>();

					if (grid != null && grid.sorting != UIGrid.Sorting.None)
					{
						List<Transform> list = grid.GetChildList();

						if (delta > nextPageThreshold)
						{
							if (ignoredIndex > 0) closest = list[ignoredIndex - 1];
							else closest = (GetComponent<UIWrapContent>() == null) ? list[0] : list[list.Count - 1];
						}
						else if (delta < -nextPageThreshold)
						{
							if (ignoredIndex < list.Count - 1) closest = list[ignoredIndex + 1];
							else closest = (GetComponent<UIWrapContent>() == null) ? list[list.Count - 1] : list[0];
						}
					}
					else Debug.LogWarning("Next Page Threshold requires a sorted UIGrid in order to work properly", this);
				}
			}
		}
		CenterOn(closest, panelCenter);
	}

	void CenterOn (Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			mCenteredObject = target.gameObject;

			Vector3 cp = panelTrans.InverseTransformPoint(target.position);
			Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 localOffset = cp - cc;

			if (!mScrollView.canMoveHorizontally) localOffset.x = 0f;
			if (!mScrollView.canMoveVertically) localOffset.y = 0f;
			localOffset.z = 0f;

			SpringPanel.Begin(mScrollView.panel.cachedGameObject,
				panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
		}
		else mCenteredObject = null;

		if (onCenter != null) onCenter(mCenteredObject);
	}

	/// <summary>
	/// Springs the scroll view so the target sits in the middle of the panel.
	/// </summary>

	public void CenterOn (Transform target)
	{
		if (mScrollView != null && mScrollView.panel != null)
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			CenterOn(target, panelCenter);
		}
	}
}
