// Stand-in for NGUI's UIGrid: lays its children out in fixed-size cells, sorted and skipping inactive ones as set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;

	public Sorting sorting = Sorting.None;

	/// <summary>
	/// Which corner of the laid-out block sits on the grid's origin.
	/// </summary>

	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;

	/// <summary>
	/// Cells on a line before the next line starts; 0 for one line.
	/// </summary>

	public int maxPerLine = 0;

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	/// <summary>
	/// Whether children spring to their cells instead of jumping.
	/// </summary>

	public bool animateSmoothly = false;

	public bool hideInactive = false;

	public bool keepWithinPanel = false;

	public OnReposition onReposition;

	public Comparison<Transform> onCustomSort;

	protected bool mReposition = false;
	protected UIPanel mPanel;
	protected bool mInitDone = false;

	/// <summary>
	/// Lays the children out on the next update.
	/// </summary>

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	/// <summary>
	/// The children that are laid out, in layout order.
	/// </summary>

	public List<Transform> GetChildList ()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t && t.gameObject.activeSelf))
				list.Add(t);
		}

		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
			else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
			else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
			else if (onCustomSort != null) list.Sort(onCustomSort);
			else Sort(list);
		}
		return list;
	}

	public Transform GetChild (int index)
	{
		List<Transform> list = GetChildList();
		return (index < list.Count) ? list[index] : null;
	}

	protected virtual void Init ()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	protected virtual void Start ()
	{
		if (!mInitDone) Init();
		bool smooth = animateSmoothly;
		animateSmoothly = false;
		Reposition();
		animateSmoothly = smooth;
		enabled = false;
	}

	protected virtual void Update ()
	{
		Reposition();
		enabled = false;
	}

	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name, StringComparison.Ordinal); }

	static public int SortHorizontal (Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }

	static public int SortVertical (Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	protected virtual void Sort (List<Transform> list) { }

	/// <summary>
	/// Lays the children out now and calls onReposition.
	/// </summary>

	[ContextMenu("Execute")]
	public virtual void Reposition ()
	{
		if (!mInitDone && NGUITools.GetActive(gameObject)) Init();

		mReposition = false;

		List<Transform> list = GetChildList();
		ResetPosition(list);

		if (keepWithinPanel) ConstrainWithinPanel();

		if (onReposition != null)
			onReposition();
	}

	public void ConstrainWithinPanel ()
	{
		if (mPanel != null)
		{
			mPanel.ConstrainTargetToBounds(transform, true);
			UIScrollView sv = mPanel.GetComponent<UIScrollView>();
			if (sv != null) sv.UpdateScrollbars(true);
		}
	}

	/// <summary>
	/// Puts the children into cells: columns of cellWidth across and rows of cellHeight down (the
	/// other way round when Vertical), then shifts the block to the pivot.
	/// </summary>

	protected void ResetPosition (List<Transform> list)
	{
		mReposition = false;

		int x = 0;
		int y = 0;
		int maxX = 0;
		int maxY = 0;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			Transform t = list[i];

			Vector3 pos = t.localPosition;
			float depth = pos.z;

			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
			}
			else pos = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (animateSmoothly && Application.isPlaying && (pos - t.localPosition).sqrMagnitude > 0.0001f)
			{
				SpringPosition sp = SpringPosition.Begin(t.gameObject, pos, 15f);
				sp.updateScrollView = true;
				sp.ignoreTimeScale = true;
			}
			else t.localPosition = pos;

			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);

			float fx, fy;

			if (arrangement == Arrangement.Horizontal)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}

			for (int i = 0; i < list.Count; ++i)
			{
				Transform t = list[i];
				SpringPosition sp = t.GetComponent<SpringPosition>();

				if (sp != null)
				{
					sp.enabled = true;
					sp.target.x -= fx;
					sp.target.y -= fy;
				}
				else
				{
					Vector3 pos = t.localPosition;
					pos.x -= fx;
					pos.y -= fy;
					t.localPosition = pos;
				}
			}
		}
	}
}
