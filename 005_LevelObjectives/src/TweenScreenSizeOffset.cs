/*
 * NGUI tweener that animates a UIWidget's width and height, where each start and end size is
 * either an absolute pixel value or the screen size minus an offset. Each update refreshes the
 * pixel size adjustment, recomputes the four endpoint sizes and blends them linearly. Enabling the
 * component clears the widget's anchors so that only the tween sets its size. Disabling it can
 * re-anchor all four sides to the enclosing UIPanel, picking each side's nearest relative point so
 * the widget keeps its current rectangle.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Tween Screen Size Offset")]
[RequireComponent(typeof(UIWidget))]
public class TweenScreenSizeOffset : UITweener
{
    /// <summary>
    /// WidthOrHeight uses the stored value as the size itself; ScreenSizeOffset subtracts it from
    /// the screen dimension scaled by the pixel size adjustment, so a 1280-wide screen with
    /// adjustment 1 and widthEnd 100 ends at 1180.
    /// </summary>
    public enum SizeType
    {
        WidthOrHeight,
        ScreenSizeOffset,
    }

    public SizeType widthStartType = SizeType.WidthOrHeight;
    public float widthStart = 0f;

    public SizeType widthEndType = SizeType.ScreenSizeOffset;
    public float widthEnd = 100f;

    public SizeType heightStartType = SizeType.WidthOrHeight;
    public float heightStart = 0f;

    public SizeType heightEndType = SizeType.ScreenSizeOffset;
    public float heightEnd = 100f;

    public bool enableAnchorWhenComplete = true;

    private UIWidget mWidget;

    private float _wFrom;
    private float _wTo;
    private float _hFrom;
    private float _hTo;

    /// <summary>
    /// Stays 1 until the first DoUpdate stores the value from UIRoot, so screen-relative sizes
    /// resolved before any update get no adjustment.
    /// </summary>
    private float _pixelSizeAdjustment = 1f;

    public UIWidget cachedWidget
    {
        get
        {
            if (null == mWidget)
            {
                mWidget = GetComponent<UIWidget>();
            }
            return mWidget;
        }
    }

    private void OnDisable()
    {
        // Re-anchoring runs on disable, after the tween has set the final size, so the anchors
        // capture that size; it needs a UIPanel among the parents.
        if (enableAnchorWhenComplete)
        {
            UpdateAnchor(GetComponentInParent<UIPanel>().gameObject);
        }
    }

    private void OnEnable()
    {
        // Removing the anchors keeps NGUI's anchor updates from overriding the width and height
        // this tween writes.
        cachedWidget.SetAnchor((GameObject)null, 0, 0, 1, 1);
    }
    protected void UpdateAnchor(GameObject target)
    {
        // Indices 0 to 3 handle left, right, bottom and top in turn; each call finds that edge's
        // position in the parent and anchors it to target.
        for (int i = 0; i < 4; ++i)
        {
            if (i == 0)
            {
                SetHorizontalAnchor(cachedWidget, cachedWidget.leftAnchor, target);
            }
            if (i == 1)
            {
                SetHorizontalAnchor(cachedWidget, cachedWidget.rightAnchor, target);
            }
            if (i == 2)
            {
                SetVerticalAnchor(cachedWidget, cachedWidget.bottomAnchor, target);
            }
            if (i == 3)
            {
                SetVerticalAnchor(cachedWidget, cachedWidget.topAnchor, target);
            }
        }
    }

    private void SetHorizontalAnchor(UIRect thisRect, UIRect.AnchorPoint ap, GameObject go)
    {
        ap.target = go.transform;
        ap.rect = ap.target.GetComponent<UIRect>();

        Transform thisTransform = thisRect.cachedTransform;
        Transform trans = thisTransform.parent;

        if (trans == null)
        {
            return;
        }

        Vector3[] sides;
        Vector3 bottomLeft, topRight;
        Vector3 lt;
        float x, y, z;

        // Compares against rightAnchor: corners 2 and 3 give the widget's right edge and corners 0
        // and 1 its left edge, in NGUI's bottom-left, top-left, top-right, bottom-right corner
        // order.
        bool horizontal = (ap == thisRect.rightAnchor);
        int thisCorner = horizontal ? 2 : 0;
        int corner = horizontal ? 3 : 1;

        // World space corner coordinates of this widget
        Vector3[] worldCorners = thisRect.worldCorners;
        // Midpoint of that edge, taken in the parent's local space so all offsets below share one
        // coordinate frame.
        Vector3 currentPosWorld = trans.InverseTransformPoint(Vector3.Lerp(worldCorners[thisCorner], worldCorners[corner], 0.5f));

        if (ap.rect != null)
        {
            Vector3[] toWorldCorners = ap.rect.worldCorners;
            Vector3 lbWorldTarget = trans.InverseTransformPoint(Vector3.Lerp(toWorldCorners[0], toWorldCorners[1], 0.5f));
            Vector3 ltWorldTarget = trans.InverseTransformPoint(Vector3.Lerp(toWorldCorners[2], toWorldCorners[3], 0.5f));

            // Offsets from the target's left edge, right edge and center; SetToNearest picks the
            // relative point closest to this edge and keeps the offset as the absolute value, so
            // the edge does not move.
            float offHorizontal = currentPosWorld.x - lbWorldTarget.x;
            float offRight = currentPosWorld.x - ltWorldTarget.x;
            float offCenter = currentPosWorld.x - Vector3.Lerp(lbWorldTarget, ltWorldTarget, 0.5f).x;
            ap.SetToNearest(offHorizontal, offCenter, offRight);
        }
        else if (ap.target.GetComponent<Camera>() != null)
        {
            // GetSides returns the camera's left, top, right and bottom sides in the parent's
            // space, so sides[0] and sides[2] serve as left and right.
            sides = ap.target.GetComponent<Camera>().GetSides(trans);
            bottomLeft = sides[0];
            topRight = sides[2];
            x = currentPosWorld.x - bottomLeft.x;
            z = currentPosWorld.x - topRight.x;
            y = currentPosWorld.x - Vector3.Lerp(bottomLeft, topRight, 0.5f).x;
            ap.SetToNearest(x, y, z);
        }
        else
        {
            // For a plain transform target, its position is carried through the target camera's
            // viewport and this rect's anchor camera into parent space before the offset is taken.
            lt = ap.target.position;
            if (ap.targetCam != null)
            {
                lt = ap.targetCam.WorldToViewportPoint(lt);
            }
            if (thisRect.anchorCamera != null)
            {
                lt = thisRect.anchorCamera.ViewportToWorldPoint(lt);
            }
            lt = trans.InverseTransformPoint(lt);

            // Rounds to the nearest pixel, e.g. 130.4 minus 20 gives floor(110.9) = 110; relative
            // is 1 for the right anchor and 0 for the left.
            ap.absolute = Mathf.FloorToInt(currentPosWorld.x - lt.x + 0.5f);
            ap.relative = horizontal ? 1f : 0f;
        }
    }

    private void SetVerticalAnchor(UIRect thisRect, UIRect.AnchorPoint ap, GameObject go)
    {
        ap.target = go.transform;
        ap.rect = ap.target.GetComponent<UIRect>();

        Transform thisTransform = thisRect.cachedTransform;
        Transform trans = thisTransform.parent;

        if (trans == null)
        {
            return;
        }

        Vector3[] sides;
        Vector3 bottomLeft, topRight;
        Vector3 lt;
        float x, y, z;

        // Here the flag is true for the top anchor: corners 1 and 2 give the top edge and corners
        // 0 and 3 the bottom edge.
        bool horizontal = (ap == thisRect.topAnchor);
        int thisCorner = horizontal ? 1 : 0;
        int corner = horizontal ? 2 : 3;

        // World space corner coordinates of this widget
        Vector3[] worldCorners = thisRect.worldCorners;
        Vector3 currentPosWorld = trans.InverseTransformPoint(Vector3.Lerp(worldCorners[thisCorner], worldCorners[corner], 0.5f));

        if (ap.rect != null)
        {
            Vector3[] toWorldCorners = ap.rect.worldCorners;
            // Midpoints of the target's bottom and top edges in parent space; the three y offsets
            // go to SetToNearest as bottom, center and top.
            Vector3 lbWorldTarget = trans.InverseTransformPoint(Vector3.Lerp(toWorldCorners[0], toWorldCorners[3], 0.5f));
            Vector3 ltWorldTarget = trans.InverseTransformPoint(Vector3.Lerp(toWorldCorners[1], toWorldCorners[2], 0.5f));

            float offBottom = currentPosWorld.y - lbWorldTarget.y;
            float offTop = currentPosWorld.y - ltWorldTarget.y;
            float offCenter = currentPosWorld.y - Vector3.Lerp(lbWorldTarget, ltWorldTarget, 0.5f).y;
            ap.SetToNearest(offBottom, offCenter, offTop);
        }
        else if (ap.target.GetComponent<Camera>() != null)
        {
            sides = ap.target.GetComponent<Camera>().GetSides(trans);
            // Same side order as the horizontal case, with sides[3] as bottom and sides[1] as top.
            bottomLeft = sides[3];
            topRight = sides[1];
            x = currentPosWorld.y - bottomLeft.y;
            z = currentPosWorld.y - topRight.y;
            y = currentPosWorld.y - Vector3.Lerp(bottomLeft, topRight, 0.5f).y;
            ap.SetToNearest(x, y, z);
        }
        else
        {
            lt = ap.target.position;
            if (ap.targetCam != null)
            {
                lt = ap.targetCam.WorldToViewportPoint(lt);
            }
            if (thisRect.anchorCamera != null)
            {
                lt = thisRect.anchorCamera.ViewportToWorldPoint(lt);
            }
            lt = trans.InverseTransformPoint(lt);

            ap.absolute = Mathf.FloorToInt(currentPosWorld.y - lt.y + 0.5f);
            ap.relative = horizontal ? 1f : 0f;
        }
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    protected override void OnUpdate(float factor, bool isFinished)
    {
        DoUpdate(factor, isFinished);
    }

    public void DoUpdate(float factor, bool isFinished)
    {
        // Start and end sizes are refreshed each frame from the fields, so a screen-relative start
        // or end follows screen changes.
        _pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
        UpdateParams();
        UpdateStartParams();
        // Linear blend rounded to whole pixels: from 200 to 1180 at factor 0.25 gives 150 + 295 =
        // 445.
        cachedWidget.width = Mathf.RoundToInt(_wFrom * (1f - factor) + _wTo * factor);
        cachedWidget.height = Mathf.RoundToInt(_hFrom * (1f - factor) + _hTo * factor);
    }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>
    static public TweenScreenSizeOffset Begin(UIWidget widget, float duration, SizeType widthEndType, int widthEnd, SizeType heightEndType, int heightEnd)
    {
        TweenScreenSizeOffset comp = UITweener.Begin<TweenScreenSizeOffset>(widget.gameObject, duration);

        // The starts are absolute copies of the widget's current size, so the tween begins where
        // the widget is now.
        comp.widthStartType = SizeType.WidthOrHeight;
        comp.widthStart = widget.width;

        comp.widthEndType = widthEndType;
        comp.widthEnd = widthEnd;

        comp.heightStartType = SizeType.WidthOrHeight;
        comp.heightStart = widget.height;

        comp.heightEndType = heightEndType;
        comp.heightEnd = heightEnd;

        // Resolves the endpoints right away so _wFrom, _wTo, _hFrom and _hTo hold values before
        // the first update.
        comp.UpdateParams();
        comp.UpdateStartParams();

        // A zero or negative duration jumps straight to the end size and disables the tweener,
        // which runs OnDisable and its re-anchoring when enableAnchorWhenComplete is set.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    private void UpdateParams()
    {
        if (widthEndType == SizeType.ScreenSizeOffset)
        {
            _wTo = NGUITools.screenSize.x * _pixelSizeAdjustment - widthEnd;
        }
        else
        {
            _wTo = widthEnd;
        }

        if (heightEndType == SizeType.ScreenSizeOffset)
        {
            _hTo = NGUITools.screenSize.y * _pixelSizeAdjustment - heightEnd;
        }
        else
        {
            _hTo = heightEnd;
        }
    }

    private void UpdateStartParams()
    {
        if (widthStartType == SizeType.ScreenSizeOffset)
        {
            _wFrom = NGUITools.screenSize.x * _pixelSizeAdjustment - widthStart;
        }
        else
        {
            _wFrom = widthStart;
        }

        if (heightStartType == SizeType.ScreenSizeOffset)
        {
            _hFrom = NGUITools.screenSize.y * _pixelSizeAdjustment - heightStart;
        }
        else
        {
            _hFrom = heightStart;
        }
    }

    [ContextMenu("Set 'From' to current value")]
    public override void SetStartToCurrentValue()
    {
        // Inverts the start formula so UpdateStartParams reproduces the current size: in offset
        // mode, a 1180-wide widget on a 1280 screen stores 100.
        if (widthStartType == SizeType.ScreenSizeOffset)
        {
            widthStart = NGUITools.screenSize.x * _pixelSizeAdjustment - cachedWidget.width;
        }
        else
        {
            widthStart = cachedWidget.width;
        }

        if (heightStartType == SizeType.ScreenSizeOffset)
        {
            heightStart = NGUITools.screenSize.y * _pixelSizeAdjustment - cachedWidget.height;
        }
        else
        {
            heightStart = cachedWidget.height;
        }

        UpdateStartParams();
    }
    [ContextMenu("Set 'To' to current value")]
    public override void SetEndToCurrentValue()
    {
        // Same inversion for the end values, followed by UpdateParams so the resolved end sizes
        // match.
        if (widthEndType == SizeType.ScreenSizeOffset)
        {
            widthEnd = NGUITools.screenSize.x * _pixelSizeAdjustment - cachedWidget.width;
        }
        else
        {
            widthEnd = cachedWidget.width;
        }

        if (heightEndType == SizeType.ScreenSizeOffset)
        {
            heightEnd = NGUITools.screenSize.y * _pixelSizeAdjustment - cachedWidget.height;
        }
        else
        {
            heightEnd = cachedWidget.height;
        }
        UpdateParams();
    }
}
