// Stand-in for NGUI's UIWidget: colour, alpha, depth, size, pivot and anchoring of a UI element; it registers with its panel but draws nothing.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	public delegate void OnDimensionsChanged();

	[HideInInspector][SerializeField] protected Color mColor = Color.white;
	[HideInInspector][SerializeField] protected Pivot mPivot = Pivot.Center;
	[HideInInspector][SerializeField] protected int mWidth = 100;
	[HideInInspector][SerializeField] protected int mHeight = 100;
	[HideInInspector][SerializeField] protected int mDepth = 0;

	/// <summary>
	/// Called when the width or height changes.
	/// </summary>

	public OnDimensionsChanged onChange;

	public bool autoResizeBoxCollider = false;

	public bool hideIfOffScreen = false;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	/// <summary>
	/// Width over height, kept when keepAspectRatio is not Free.
	/// </summary>

	public float aspectRatio = 1f;

	[NonSerialized] protected UIPanel mPanel;
	[NonSerialized] protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);
	[NonSerialized] protected bool mIsInFront = true;
	[NonSerialized] UIGeometry mGeom = new UIGeometry();
	[NonSerialized] Vector3[] mCorners = new Vector3[4];

	/// <summary>
	/// The part of the widget that is shown, as x0, y0, x1, y1 from 0 to 1.
	/// </summary>

	public Vector4 drawRegion
	{
		get { return mDrawRegion; }
		set
		{
			if (mDrawRegion != value)
			{
				mDrawRegion = value;
				if (autoResizeBoxCollider) ResizeCollider();
				MarkAsChanged();
			}
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(pivot); } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int min = minWidth;
			if (value < min) value = min;

			if (mWidth != value && keepAspectRatio != AspectRatioSource.BasedOnHeight)
			{
				if (isAnchoredHorizontally)
				{
					if (leftAnchor.target != null && rightAnchor.target != null)
					{
						if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Left || mPivot == Pivot.TopLeft)
						{
							NGUIMath.AdjustWidget(this, 0f, 0f, value - mWidth, 0f);
						}
						else if (mPivot == Pivot.BottomRight || mPivot == Pivot.Right || mPivot == Pivot.TopRight)
						{
							NGUIMath.AdjustWidget(this, mWidth - value, 0f, 0f, 0f);
						}
						else
						{
							int diff = value - mWidth;
							diff = diff - (diff & 1);
							if (diff != 0) NGUIMath.AdjustWidget(this, -diff * 0.5f, 0f, diff * 0.5f, 0f);
						}
					}
					else if (leftAnchor.target != null)
					{
						NGUIMath.AdjustWidget(this, 0f, 0f, value - mWidth, 0f);
					}
					else NGUIMath.AdjustWidget(this, mWidth - value, 0f, 0f, 0f);
				}
				else SetDimensions(value, mHeight);
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int min = minHeight;
			if (value < min) value = min;

			if (mHeight != value && keepAspectRatio != AspectRatioSource.BasedOnWidth)
			{
				if (isAnchoredVertically)
				{
					if (bottomAnchor.target != null && topAnchor.target != null)
					{
						if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight)
						{
							NGUIMath.AdjustWidget(this, 0f, 0f, 0f, value - mHeight);
						}
						else if (mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight)
						{
							NGUIMath.AdjustWidget(this, 0f, mHeight - value, 0f, 0f);
						}
						else
						{
							int diff = value - mHeight;
							diff = diff - (diff & 1);
							if (diff != 0) NGUIMath.AdjustWidget(this, 0f, -diff * 0.5f, 0f, diff * 0.5f);
						}
					}
					else if (bottomAnchor.target != null)
					{
						NGUIMath.AdjustWidget(this, 0f, 0f, 0f, value - mHeight);
					}
					else NGUIMath.AdjustWidget(this, 0f, mHeight - value, 0f, 0f);
				}
				else SetDimensions(mWidth, value);
			}
		}
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				// Always invalidates alpha, even when only the RGB part changed. NGUI's UIWidget
				// passes true only when the alpha itself changed.
				Invalidate(true);
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>
	/// Whether the widget would be drawn: its final alpha is above zero and it is in front of the camera.
	/// </summary>

	public bool isVisible { get { return mIsInFront && finalAlpha > 0.001f && NGUITools.GetActive(this); } }

	public bool hasVertices { get { return geometry.hasVertices; } }

	/// <summary>
	/// Changing the pivot keeps the widget where it is on screen.
	/// </summary>

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				Vector3 before = worldCorners[0];

				mPivot = value;
				mChanged = true;

				Vector3 after = worldCorners[0];

				Transform t = cachedTransform;
				Vector3 pos = t.position;
				float z = t.localPosition.z;
				pos.x += (before.x - after.x);
				pos.y += (before.y - after.y);
				cachedTransform.position = pos;

				pos = cachedTransform.localPosition;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				pos.z = z;
				cachedTransform.localPosition = pos;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				if (panel != null) panel.SortWidgets();
			}
		}
	}

	/// <summary>
	/// The nearest panel above the widget, which lists it while it is enabled.
	/// </summary>

	public UIPanel panel
	{
		get
		{
			if (mPanel == null || !cachedTransform.IsChildOf(mPanel.cachedTransform)) CreatePanel();
			return mPanel;
		}
		set
		{
			mPanel = value;
		}
	}

	/// <summary>
	/// The quad the widget would draw, in its local space; empty while it is hidden.
	/// </summary>

	public UIGeometry geometry
	{
		get
		{
			// The geometry is rebuilt as a bare quad on every read. NGUI's UIWidget returns the
			// geometry filled by its own fill pass instead.
			mGeom.Clear();

			if (enabled && isVisible)
			{
				Vector4 v = drawingDimensions;
				mGeom.verts.Add(new Vector3(v.x, v.y));
				mGeom.verts.Add(new Vector3(v.x, v.w));
				mGeom.verts.Add(new Vector3(v.z, v.w));
				mGeom.verts.Add(new Vector3(v.z, v.y));
			}
			return mGeom;
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;

			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;

			mCorners[0] = new Vector3(x0, y0);
			mCorners[1] = new Vector3(x0, y1);
			mCorners[2] = new Vector3(x1, y1);
			mCorners[3] = new Vector3(x1, y0);

			return mCorners;
		}
	}

	public virtual Vector2 localSize
	{
		get
		{
			Vector3[] cr = localCorners;
			return cr[2] - cr[0];
		}
	}

	public Vector3 localCenter
	{
		get
		{
			Vector3[] cr = localCorners;
			return Vector3.Lerp(cr[0], cr[2], 0.5f);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector2 offset = pivotOffset;

			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;

			Transform wt = cachedTransform;

			mCorners[0] = wt.TransformPoint(x0, y0, 0f);
			mCorners[1] = wt.TransformPoint(x0, y1, 0f);
			mCorners[2] = wt.TransformPoint(x1, y1, 0f);
			mCorners[3] = wt.TransformPoint(x1, y0, 0f);

			return mCorners;
		}
	}

	public Vector3 worldCenter { get { return cachedTransform.TransformPoint(localCenter); } }

	/// <summary>
	/// The drawn rectangle x0, y0, x1, y1 in local space, cut down by the draw region.
	/// </summary>

	public virtual Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;

			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;

			return new Vector4(
				mDrawRegion.x == 0f ? x0 : Mathf.Lerp(x0, x1, mDrawRegion.x),
				mDrawRegion.y == 0f ? y0 : Mathf.Lerp(y0, y1, mDrawRegion.y),
				mDrawRegion.z == 1f ? x1 : Mathf.Lerp(x0, x1, mDrawRegion.z),
				mDrawRegion.w == 1f ? y1 : Mathf.Lerp(y0, y1, mDrawRegion.w));
		}
	}

	public virtual Material material { get { return null; } set { } }

	public virtual Texture mainTexture { get { return null; } set { } }

	public virtual Vector4 border { get { return Vector4.zero; } set { } }

	public virtual int minWidth { get { return 2; } }

	public virtual int minHeight { get { return 2; } }

	public override float CalculateFinalAlpha (int frameID)
	{
		// frameID is ignored, so the alpha is recomputed up the parent chain on every call. NGUI's
		// UIWidget caches the result once per frame.
		UIRect pt = parent;
		return (pt != null) ? pt.CalculateFinalAlpha(frameID) * mColor.a : mColor.a;
	}

	public override void SetRect (float x, float y, float width, float height)
	{
		Vector2 po = pivotOffset;

		float fx = Mathf.Lerp(x, x + width, po.x);
		float fy = Mathf.Lerp(y, y + height, po.y);

		int finalWidth = Mathf.FloorToInt(width + 0.5f);
		int finalHeight = Mathf.FloorToInt(height + 0.5f);

		if (po.x == 0.5f) finalWidth = ((finalWidth >> 1) << 1);
		if (po.y == 0.5f) finalHeight = ((finalHeight >> 1) << 1);

		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Floor(fx + 0.5f);
		pos.y = Mathf.Floor(fy + 0.5f);

		if (finalWidth < minWidth) finalWidth = minWidth;
		if (finalHeight < minHeight) finalHeight = minHeight;

		t.localPosition = pos;
		this.width = finalWidth;
		this.height = finalHeight;

		if (isAnchored)
		{
			t = t.parent;

			if (leftAnchor.target) leftAnchor.SetHorizontal(t, x);
			if (rightAnchor.target) rightAnchor.SetHorizontal(t, x + width);
			if (bottomAnchor.target) bottomAnchor.SetVertical(t, y);
			if (topAnchor.target) topAnchor.SetVertical(t, y + height);
		}
	}

	/// <summary>
	/// Sizes a BoxCollider on the widget to its drawn rectangle.
	/// </summary>

	public void ResizeCollider ()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;

		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}

	public Bounds CalculateBounds () { return CalculateBounds(null); }

	/// <summary>
	/// The widget's corners as bounds, in local space or in relativeParent's space.
	/// </summary>

	public Bounds CalculateBounds (Transform relativeParent)
	{
		if (relativeParent == null)
		{
			Vector3[] corners = localCorners;
			Bounds b = new Bounds(corners[0], Vector3.zero);
			for (int j = 1; j < 4; ++j) b.Encapsulate(corners[j]);
			return b;
		}
		else
		{
			Matrix4x4 toLocal = relativeParent.worldToLocalMatrix;
			Vector3[] corners = worldCorners;
			Bounds b = new Bounds(toLocal.MultiplyPoint3x4(corners[0]), Vector3.zero);
			for (int j = 1; j < 4; ++j) b.Encapsulate(toLocal.MultiplyPoint3x4(corners[j]));
			return b;
		}
	}

	public void SetDirty () { mChanged = true; }

	public virtual void MarkAsChanged ()
	{
		// Sets the flag even on an inactive widget. NGUI's UIWidget marks the change only while
		// the widget is active.
		mChanged = true;
	}

	/// <summary>
	/// Finds the panel above the widget and joins its list.
	/// </summary>

	public UIPanel CreatePanel ()
	{
		UIPanel p = NGUITools.FindInParents<UIPanel>(cachedTransform);

		if (p != mPanel)
		{
			RemoveFromPanel();
			mPanel = p;
		}

		if (mPanel != null && mStarted && enabled && NGUITools.GetActive(cachedGameObject))
			mPanel.AddWidget(this);

		return mPanel;
	}

	public void RemoveFromPanel ()
	{
		if (mPanel != null)
		{
			mPanel.RemoveWidget(this);
			mPanel = null;
		}
	}

	public override void ParentHasChanged ()
	{
		base.ParentHasChanged();
		CreatePanel();
	}

	/// <summary>
	/// Sets the size the widget's content calls for; a plain widget has none.
	/// </summary>

	public virtual void MakePixelPerfect ()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.z = Mathf.Round(pos.z);
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;

		Vector3 ls = cachedTransform.localScale;
		cachedTransform.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	public void SetDimensions (int w, int h)
	{
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;

			if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
				mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
			else if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
				mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
			else if (keepAspectRatio == AspectRatioSource.Free)
				aspectRatio = mWidth / (float)mHeight;

			if (autoResizeBoxCollider) ResizeCollider();
			MarkAsChanged();
			if (onChange != null) onChange();
		}
	}

	public override Vector3[] GetSides (Transform relativeTo)
	{
		Vector2 offset = pivotOffset;

		float x0 = -offset.x * mWidth;
		float y0 = -offset.y * mHeight;
		float x1 = x0 + mWidth;
		float y1 = y0 + mHeight;
		float cx = (x0 + x1) * 0.5f;
		float cy = (y0 + y1) * 0.5f;

		Transform trans = cachedTransform;
		mCorners[0] = trans.TransformPoint(x0, cy, 0f);
		mCorners[1] = trans.TransformPoint(cx, y1, 0f);
		mCorners[2] = trans.TransformPoint(x1, cy, 0f);
		mCorners[3] = trans.TransformPoint(cx, y0, 0f);

		if (relativeTo != null)
		{
			for (int i = 0; i < 4; ++i)
				mCorners[i] = relativeTo.InverseTransformPoint(mCorners[i]);
		}
		return mCorners;
	}

	protected override void Awake ()
	{
		base.Awake();
	}

	protected override void OnInit ()
	{
		base.OnInit();
		RemoveFromPanel();
		CreatePanel();
		if (autoResizeBoxCollider) ResizeCollider();
	}

	protected override void OnStart () { }

	protected override void OnDisable ()
	{
		RemoveFromPanel();
		base.OnDisable();
	}

	/// <summary>
	/// Places and sizes the widget between its anchors, in its parent's space.
	/// </summary>

	protected override void OnAnchor ()
	{
		float lt, bt, rt, tt;
		Transform trans = cachedTransform;
		Transform parent = trans.parent;
		Vector3 pos = trans.localPosition;
		Vector2 pvt = pivotOffset;

		if (leftAnchor.target == bottomAnchor.target &&
			leftAnchor.target == rightAnchor.target &&
			leftAnchor.target == topAnchor.target)
		{
			Vector3[] sides = leftAnchor.GetSides(parent);

			if (sides != null)
			{
				lt = NGUIMath.Lerp(sides[0].x, sides[2].x, leftAnchor.relative) + leftAnchor.absolute;
				rt = NGUIMath.Lerp(sides[0].x, sides[2].x, rightAnchor.relative) + rightAnchor.absolute;
				bt = NGUIMath.Lerp(sides[3].y, sides[1].y, bottomAnchor.relative) + bottomAnchor.absolute;
				tt = NGUIMath.Lerp(sides[3].y, sides[1].y, topAnchor.relative) + topAnchor.absolute;
				mIsInFront = true;
			}
			else
			{
				Vector3 lp = GetLocalPos(leftAnchor, parent);
				lt = lp.x + leftAnchor.absolute;
				bt = lp.y + bottomAnchor.absolute;
				rt = lp.x + rightAnchor.absolute;
				tt = lp.y + topAnchor.absolute;
				mIsInFront = (!hideIfOffScreen || lp.z >= 0f);
			}
		}
		else
		{
			mIsInFront = true;

			if (leftAnchor.target)
			{
				Vector3[] sides = leftAnchor.GetSides(parent);
				if (sides != null) lt = NGUIMath.Lerp(sides[0].x, sides[2].x, leftAnchor.relative) + leftAnchor.absolute;
				else lt = GetLocalPos(leftAnchor, parent).x + leftAnchor.absolute;
			}
			else lt = pos.x - pvt.x * mWidth;

			if (rightAnchor.target)
			{
				Vector3[] sides = rightAnchor.GetSides(parent);
				if (sides != null) rt = NGUIMath.Lerp(sides[0].x, sides[2].x, rightAnchor.relative) + rightAnchor.absolute;
				else rt = GetLocalPos(rightAnchor, parent).x + rightAnchor.absolute;
			}
			else rt = pos.x - pvt.x * mWidth + mWidth;

			if (bottomAnchor.target)
			{
				Vector3[] sides = bottomAnchor.GetSides(parent);
				if (sides != null) bt = NGUIMath.Lerp(sides[3].y, sides[1].y, bottomAnchor.relative) + bottomAnchor.absolute;
				else bt = GetLocalPos(bottomAnchor, parent).y + bottomAnchor.absolute;
			}
			else bt = pos.y - pvt.y * mHeight;

			if (topAnchor.target)
			{
				Vector3[] sides = topAnchor.GetSides(parent);
				if (sides != null) tt = NGUIMath.Lerp(sides[3].y, sides[1].y, topAnchor.relative) + topAnchor.absolute;
				else tt = GetLocalPos(topAnchor, parent).y + topAnchor.absolute;
			}
			else tt = pos.y - pvt.y * mHeight + mHeight;
		}

		Vector3 newPos = new Vector3(Mathf.Lerp(lt, rt, pvt.x), Mathf.Lerp(bt, tt, pvt.y), pos.z);
		newPos.x = Mathf.Round(newPos.x);
		newPos.y = Mathf.Round(newPos.y);

		int w = Mathf.FloorToInt(rt - lt + 0.5f);
		int h = Mathf.FloorToInt(tt - bt + 0.5f);

		if (keepAspectRatio != AspectRatioSource.Free && aspectRatio != 0f)
		{
			if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
				w = Mathf.RoundToInt(h * aspectRatio);
			else h = Mathf.RoundToInt(w / aspectRatio);
		}

		if (w < minWidth) w = minWidth;
		if (h < minHeight) h = minHeight;

		if (Vector3.SqrMagnitude(pos - newPos) > 0.001f)
		{
			cachedTransform.localPosition = newPos;
			if (mIsInFront) mChanged = true;
		}

		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			if (autoResizeBoxCollider) ResizeCollider();
			MarkAsChanged();
			if (onChange != null) onChange();
		}
	}
}
