// Stand-in for NGUI's UIPanel: a group of widgets with its own alpha, depth and clipping rectangle; it lists its widgets and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>
	/// The enabled panels, by depth.
	/// </summary>

	static public List<UIPanel> list = new List<UIPanel>();

	/// <summary>
	/// Called when the clip offset moves, as scrolling does.
	/// </summary>

	public OnClippingMoved onClipMove;

	/// <summary>
	/// Whether a soft clip's edges count when keeping content inside.
	/// </summary>

	public bool softBorderPadding = true;

	public bool cullWhileDragging = true;

	/// <summary>
	/// The enabled widgets of this panel, by depth.
	/// </summary>

	[System.NonSerialized] public List<UIWidget> widgets = new List<UIWidget>();

	[HideInInspector][SerializeField] float mAlpha = 1f;
	[HideInInspector][SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[HideInInspector][SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[HideInInspector][SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[HideInInspector][SerializeField] int mDepth = 0;
	[HideInInspector][SerializeField] Vector2 mClipOffset = Vector2.zero;

	[System.NonSerialized] Vector3[] mCorners = new Vector3[4];

	static public int CompareFunc (UIPanel a, UIPanel b)
	{
		if (a != b && a != null && b != null)
		{
			if (a.mDepth < b.mDepth) return -1;
			if (a.mDepth > b.mDepth) return 1;
			return (a.GetInstanceID() < b.GetInstanceID()) ? -1 : 1;
		}
		return 0;
	}

	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float val = Mathf.Clamp01(value);

			if (mAlpha != val)
			{
				mAlpha = val;
				Invalidate(true);
			}
		}
	}

	public override float CalculateFinalAlpha (int frameID)
	{
		UIRect pt = parent;
		return (pt != null) ? pt.CalculateFinalAlpha(frameID) * mAlpha : mAlpha;
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				list.Sort(CompareFunc);
			}
		}
	}

	public UIPanel parentPanel { get { return NGUITools.FindInParents<UIPanel>(cachedTransform.parent); } }

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set
		{
			if (mClipping != value)
			{
				mClipping = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>
	/// Where the clip rectangle has been scrolled to.
	/// </summary>

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f ||
				Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
			{
				mClipOffset = value;
				Invalidate(true);
				if (onClipMove != null) onClipMove(this);
			}
		}
	}

	/// <summary>
	/// The clip rectangle as centre x, y, width, height, before the offset.
	/// </summary>

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (Mathf.Abs(mClipRange.x - value.x) > 0.001f ||
				Mathf.Abs(mClipRange.y - value.y) > 0.001f ||
				Mathf.Abs(mClipRange.z - value.z) > 0.001f ||
				Mathf.Abs(mClipRange.w - value.w) > 0.001f)
			{
				mClipRange = value;
				Invalidate(true);
				if (onClipMove != null) onClipMove(this);
			}
		}
	}

	/// <summary>
	/// The clip rectangle with the offset; the whole view when the panel doesn't clip.
	/// </summary>

	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();

			if (mClipping != UIDrawCall.Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);

			return new Vector4(0f, 0f, size.x, size.y);
		}
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set
		{
			if (mClipSoftness != value)
			{
				mClipSoftness = value;
			}
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Vector3[] corners = worldCorners;
				Transform wt = cachedTransform;
				for (int i = 0; i < 4; ++i) corners[i] = wt.InverseTransformPoint(corners[i]);
				return corners;
			}
			else
			{
				float x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
				float y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
				float x1 = x0 + mClipRange.z;
				float y1 = y0 + mClipRange.w;

				mCorners[0] = new Vector3(x0, y0);
				mCorners[1] = new Vector3(x0, y1);
				mCorners[2] = new Vector3(x1, y1);
				mCorners[3] = new Vector3(x1, y0);
			}
			return mCorners;
		}
	}

	/// <summary>
	/// The clip rectangle's corners, or the camera's view when the panel doesn't clip.
	/// </summary>

	public override Vector3[] worldCorners
	{
		get
		{
			if (mClipping != UIDrawCall.Clipping.None)
			{
				float x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
				float y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
				float x1 = x0 + mClipRange.z;
				float y1 = y0 + mClipRange.w;

				Transform wt = cachedTransform;

				mCorners[0] = wt.TransformPoint(x0, y0, 0f);
				mCorners[1] = wt.TransformPoint(x0, y1, 0f);
				mCorners[2] = wt.TransformPoint(x1, y1, 0f);
				mCorners[3] = wt.TransformPoint(x1, y0, 0f);
			}
			else if (anchorCamera != null)
			{
				return mCam.GetWorldCorners(cameraRayDistance, null);
			}
			else
			{
				Vector2 size = GetViewSize();

				float x0 = -0.5f * size.x;
				float y0 = -0.5f * size.y;
				float x1 = x0 + size.x;
				float y1 = y0 + size.y;

				Transform wt = cachedTransform;

				mCorners[0] = wt.TransformPoint(x0, y0, 0f);
				mCorners[1] = wt.TransformPoint(x0, y1, 0f);
				mCorners[2] = wt.TransformPoint(x1, y1, 0f);
				mCorners[3] = wt.TransformPoint(x1, y0, 0f);
			}
			return mCorners;
		}
	}

	public override Vector3[] GetSides (Transform relativeTo)
	{
		if (mClipping != UIDrawCall.Clipping.None)
		{
			float x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
			float y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
			float x1 = x0 + mClipRange.z;
			float y1 = y0 + mClipRange.w;
			float cx = (x0 + x1) * 0.5f;
			float cy = (y0 + y1) * 0.5f;

			Transform wt = cachedTransform;

			mSides[0] = wt.TransformPoint(x0, cy, 0f);
			mSides[1] = wt.TransformPoint(cx, y1, 0f);
			mSides[2] = wt.TransformPoint(x1, cy, 0f);
			mSides[3] = wt.TransformPoint(cx, y0, 0f);

			if (relativeTo != null)
			{
				for (int i = 0; i < 4; ++i)
					mSides[i] = relativeTo.InverseTransformPoint(mSides[i]);
			}
			return mSides;
		}
		return base.GetSides(relativeTo);
	}

	public override void Invalidate (bool includeChildren)
	{
		mChanged = true;
	}

	/// <summary>
	/// The clip size when clipping, else the screen in the root's virtual pixels.
	/// </summary>

	public Vector2 GetViewSize ()
	{
		if (mClipping != UIDrawCall.Clipping.None)
			return new Vector2(mClipRange.z, mClipRange.w);

		return GetWindowSize();
	}

	/// <summary>
	/// The screen size in the root's virtual pixels.
	/// </summary>

	public Vector2 GetWindowSize ()
	{
		UIRoot rt = root;
		Vector2 size = NGUITools.screenSize;
		if (rt != null) size *= rt.GetPixelSizeAdjustment(Mathf.RoundToInt(size.y));
		return size;
	}

	/// <summary>
	/// The offset that would keep content with those bounds inside the clip rectangle.
	/// </summary>

	public virtual Vector3 CalculateConstrainOffset (Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;

		float offsetX = cr.z * 0.5f;
		float offsetY = cr.w * 0.5f;

		Vector2 minRect = new Vector2(min.x, min.y);
		Vector2 maxRect = new Vector2(max.x, max.y);
		Vector2 minArea = new Vector2(cr.x - offsetX, cr.y - offsetY);
		Vector2 maxArea = new Vector2(cr.x + offsetX, cr.y + offsetY);

		if (softBorderPadding && clipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x;
			minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x;
			maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(minRect, maxRect, minArea, maxArea);
	}

	/// <summary>
	/// Moves the target so its bounds sit inside the panel, at once or with a spring.
	/// </summary>

	public bool ConstrainTargetToBounds (Transform target, ref Bounds targetBounds, bool immediate)
	{
		Vector3 min = targetBounds.min;
		Vector3 max = targetBounds.max;

		float ps = 1f;

		if (mClipping == UIDrawCall.Clipping.None)
		{
			UIRoot rt = root;
			if (rt != null) ps = rt.pixelSizeAdjustment;
		}

		if (ps != 1f)
		{
			min /= ps;
			max /= ps;
		}

		Vector3 offset = CalculateConstrainOffset(min, max) * ps;

		if (offset.sqrMagnitude > 0f)
		{
			if (immediate)
			{
				target.localPosition += offset;
				targetBounds.center += offset;
				SpringPosition sp = target.GetComponent<SpringPosition>();
				if (sp != null) sp.enabled = false;
			}
			else
			{
				SpringPosition sp = SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f);
				sp.ignoreTimeScale = true;
				sp.worldSpace = false;
			}
			return true;
		}
		return false;
	}

	public bool ConstrainTargetToBounds (Transform target, bool immediate)
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, target);
		return ConstrainTargetToBounds(target, ref bounds, immediate);
	}

	/// <summary>
	/// Whether a world point lies inside the clip rectangle; always true for a panel that doesn't clip.
	/// </summary>

	public bool IsVisible (Vector3 worldPos)
	{
		// Compares world x and y with the corners as they stand; NGUI tests the point in the
		// panel's local space.
		if (mAlpha < 0.001f) return false;
		if (mClipping == UIDrawCall.Clipping.None || mClipping == UIDrawCall.Clipping.ConstrainButDontClip) return true;

		Vector3[] corners = worldCorners;
		Vector3 pos = worldPos;
		if (pos.x < corners[0].x) return false;
		if (pos.y < corners[0].y) return false;
		if (pos.x > corners[2].x) return false;
		if (pos.y > corners[2].y) return false;
		return true;
	}

	public void AddWidget (UIWidget w)
	{
		if (!widgets.Contains(w))
		{
			widgets.Add(w);
			SortWidgets();
		}
	}

	public void RemoveWidget (UIWidget w)
	{
		widgets.Remove(w);
	}

	public void SortWidgets ()
	{
		widgets.Sort((a, b) => a.depth.CompareTo(b.depth));
	}

	/// <summary>
	/// Brings the panel up to date at once: anchors applied and widgets re-listed.
	/// </summary>

	public void Refresh ()
	{
		UpdateAnchors();
		RebuildAllDrawCalls();
	}

	public void SetDirty ()
	{
		mChanged = true;
		for (int i = 0, imax = widgets.Count; i < imax; ++i)
			widgets[i].SetDirty();
	}

	/// <summary>
	/// With nothing to draw, this only lists the panel's enabled widgets again.
	/// </summary>

	public void RebuildAllDrawCalls ()
	{
		widgets.Clear();
		UIWidget[] found = GetComponentsInChildren<UIWidget>();

		for (int i = 0; i < found.Length; ++i)
		{
			UIWidget w = found[i];
			if (w.enabled && w.panel == this && !widgets.Contains(w)) widgets.Add(w);
		}
		SortWidgets();
	}

	public override void SetRect (float x, float y, float width, float height)
	{
		int finalWidth = Mathf.FloorToInt(width + 0.5f);
		int finalHeight = Mathf.FloorToInt(height + 0.5f);

		finalWidth = ((finalWidth >> 1) << 1);
		finalHeight = ((finalHeight >> 1) << 1);

		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.Floor(x + 0.5f);
		pos.y = Mathf.Floor(y + 0.5f);

		if (finalWidth < 2) finalWidth = 2;
		if (finalHeight < 2) finalHeight = 2;

		baseClipRegion = new Vector4(pos.x, pos.y, finalWidth, finalHeight);

		if (isAnchored)
		{
			t = t.parent;
			if (leftAnchor.target) leftAnchor.SetHorizontal(t, x);
			if (rightAnchor.target) rightAnchor.SetHorizontal(t, x + width);
			if (bottomAnchor.target) bottomAnchor.SetVertical(t, y);
			if (topAnchor.target) topAnchor.SetVertical(t, y + height);
		}
	}

	protected override void OnInit ()
	{
		base.OnInit();
		if (!list.Contains(this))
		{
			list.Add(this);
			list.Sort(CompareFunc);
		}
	}

	protected override void OnStart () { }

	protected override void OnDisable ()
	{
		list.Remove(this);
		base.OnDisable();
	}

	/// <summary>
	/// A clipping panel follows its anchors with its clip rectangle.
	/// </summary>

	protected override void OnAnchor ()
	{
		if (mClipping == UIDrawCall.Clipping.None) return;

		Transform trans = cachedTransform;
		Transform parent = trans.parent;

		Vector2 size = GetViewSize();
		Vector2 offset = trans.localPosition;

		float lt, bt, rt, tt;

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
			}
			else
			{
				Vector2 lp = GetLocalPos(leftAnchor, parent);
				lt = lp.x + leftAnchor.absolute;
				bt = lp.y + bottomAnchor.absolute;
				rt = lp.x + rightAnchor.absolute;
				tt = lp.y + topAnchor.absolute;
			}
		}
		else
		{
			if (leftAnchor.target)
			{
				Vector3[] sides = leftAnchor.GetSides(parent);
				if (sides != null) lt = NGUIMath.Lerp(sides[0].x, sides[2].x, leftAnchor.relative) + leftAnchor.absolute;
				else lt = GetLocalPos(leftAnchor, parent).x + leftAnchor.absolute;
			}
			else lt = mClipRange.x - 0.5f * size.x;

			if (rightAnchor.target)
			{
				Vector3[] sides = rightAnchor.GetSides(parent);
				if (sides != null) rt = NGUIMath.Lerp(sides[0].x, sides[2].x, rightAnchor.relative) + rightAnchor.absolute;
				else rt = GetLocalPos(rightAnchor, parent).x + rightAnchor.absolute;
			}
			else rt = mClipRange.x + 0.5f * size.x;

			if (bottomAnchor.target)
			{
				Vector3[] sides = bottomAnchor.GetSides(parent);
				if (sides != null) bt = NGUIMath.Lerp(sides[3].y, sides[1].y, bottomAnchor.relative) + bottomAnchor.absolute;
				else bt = GetLocalPos(bottomAnchor, parent).y + bottomAnchor.absolute;
			}
			else bt = mClipRange.y - 0.5f * size.y;

			if (topAnchor.target)
			{
				Vector3[] sides = topAnchor.GetSides(parent);
				if (sides != null) tt = NGUIMath.Lerp(sides[3].y, sides[1].y, topAnchor.relative) + topAnchor.absolute;
				else tt = GetLocalPos(topAnchor, parent).y + topAnchor.absolute;
			}
			else tt = mClipRange.y + 0.5f * size.y;
		}

		lt -= offset.x + mClipOffset.x;
		rt -= offset.x + mClipOffset.x;
		bt -= offset.y + mClipOffset.y;
		tt -= offset.y + mClipOffset.y;

		float newX = Mathf.Lerp(lt, rt, 0.5f);
		float newY = Mathf.Lerp(bt, tt, 0.5f);
		float w = rt - lt;
		float h = tt - bt;

		float minx = Mathf.Max(2f, mClipSoftness.x);
		float miny = Mathf.Max(2f, mClipSoftness.y);

		if (w < minx) w = minx;
		if (h < miny) h = miny;

		baseClipRegion = new Vector4(newX, newY, w, h);
	}
}
