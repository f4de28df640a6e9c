/*
 * Extends NGUI's UIWrapContent with curve styling like FFGrid's: each WrapContent call syncs the
 * base child list and a widget array to the current children, lets the base class wrap them, sets
 * each child's cross-axis offset, scale and alpha from its fraction along the panel, then tracks
 * scroll movement. Init pads the list with clones of the existing children up to m_OnScreenItems,
 * and ItemCount leaves those clones out. A UICenterOnChild on this object is switched off while
 * the list moves fast or is dragged and back on once it settles.
 */
using UnityEngine;
using System.Collections.Generic;

public class FFGridWrap : UIWrapContent
{
    public      AnimationCurve  m_ScaleCurve;
    public      AnimationCurve  m_AlphaCurve;
    public      AnimationCurve  m_PositionCurve;
    public      float           m_PositionScale;

    public      int             m_OnScreenItems = 3;

    private     UIScrollView    cachedScrollView;
    private     Vector3[]       panelCorners = null;
    private     float           inverseSize;
    private     Transform       gridTransform = null;
    private     UIWidget[]      widgets;
    private     UICenterOnChild centerOnChild;
    private     Vector3         lastScrollPosition = Vector3.zero;
    private     float           offScreenDistance;
    private     int             itemCount;
    /// <summary>
    /// Clones made by Init, subtracted from the child count to give ItemCount.
    /// </summary>
    private     List<Transform> clones = new List<Transform>();

    public      int     ItemCount
    {
        get
        {
            return itemCount;
        }
    }

    public      UICenterOnChild UICenterOnChild
    {
        get
        {
            if (centerOnChild == null)
            {
                centerOnChild = transform.GetComponent<UICenterOnChild>();
            }

            return centerOnChild;
        }
    }

    public      UIScrollView    ScrollView
    {
        get
        {
            if (cachedScrollView == null)
            {
                cachedScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            }

            return cachedScrollView;
        }
    }

    void        Awake()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        panelCorners = panel.worldCorners;
    }

    /// <summary>
    /// Empty so the base Start does not run by itself; Init calls base.Start once the children are
    /// prepared.
    /// </summary>
    protected   override    void    Start()
    {
    }

    void        OnEnable()
    {
        // Init needs a child to clone, so an empty list is left unset here.
        if (transform.childCount > 0)
        {
            Init();
        }
    }

    void    OnDisable()
    {
        panelCorners = null;
        widgets = null;
    }

    public  void    Init()
    {
        gridTransform = transform;

        if (gridTransform.childCount > 0)
        {
            // Records the count without the clones, so ItemCount is the real item count.
            clones.RemoveAll(c => c == null || c.parent != gridTransform);
            itemCount = gridTransform.childCount - clones.Count;

            mChildren.Clear();

            // Populate so there are enough items
            while (gridTransform.childCount < m_OnScreenItems)
            {
				int tempCount = gridTransform.childCount;

				for(int i = 0; i< tempCount; i++)
				{
					Transform template = gridTransform.GetChild(i);
					GameObject clone = NGUITools.AddChild(gameObject, template.gameObject);
					clone.name = template.name;
					mChildren.Add(clone.transform);
					clones.Add(clone.transform);
				}
			}

            widgets = new UIWidget[gridTransform.childCount];

            for (int i = 0; i < gridTransform.childCount; ++i)
            {
                widgets[i] = gridTransform.GetChild(i).GetComponent<UIWidget>();
            }

            
            base.Start();
            UICenterOnChild.enabled = true;
            
            lastScrollPosition = cachedScrollView.transform.position;
        }
        else
        {
            widgets = null;
        }
    }

    public  override    void    WrapContent()
    {
		// DoScalePass pairs widgets[i] with child i, so Init reruns when the array is missing or
		// its length no longer matches the children.
		if( (gridTransform.childCount > 0 && widgets == null) || ( widgets != null && transform.childCount != widgets.Length) )
        {
            Init();
        }

        // The base list is refilled in sibling order on every pass, so added or removed children
        // are picked up before the wrap.
        mChildren.Clear();

        for (int i = 0; i < gridTransform.childCount; ++i)
        {
            mChildren.Add(gridTransform.GetChild(i));
        }

        widgets = new UIWidget[gridTransform.childCount];

        for (int i = 0; i < gridTransform.childCount; ++i)
        {
            widgets[i] = gridTransform.GetChild(i).GetComponent<UIWidget>();
        }

        base.WrapContent();

        // Runs after the base wrap so it reads the positions the wrap has just set.
        DoScalePass();

        DoOffScreenCheck();
    }

    void    DoScalePass()
    {
        Transform   widget = null;
        float       perc = 0f;
        int         i = 0;
        Vector3     pos = Vector3.zero;

        Vector3 scale = Vector3.one;

        perc = 0f;

        // Falls back to a UIPanel on the scroll view's own object when it reports no panel.
        if (ScrollView.panel == null)
        {
            panelCorners = ScrollView.GetComponent<UIPanel>().worldCorners;
        }
        else
        {
            panelCorners = ScrollView.panel.worldCorners;
        }

        if (ScrollView.movement == UIScrollView.Movement.Horizontal)
        {
            inverseSize = 1f / ((panelCorners[2].x) - (panelCorners[0].x));
        }
        else
        {
            inverseSize = 1f / ((panelCorners[2].y) - (panelCorners[0].y));
        }

        for (i = 0; i < widgets.Length; ++i)
        {
            widget = gridTransform.GetChild(i);

            pos = widget.localPosition;

            // Apply the calculated values
            if (ScrollView.movement == UIScrollView.Movement.Horizontal)
            {
                // Example: a vertical list with corners at y = 0 and y = 5 has inverseSize 0.2, so
                // a child at world y 4 samples every curve at 0.8.
                perc = inverseSize * (widget.position.x - panelCorners[0].x);
                pos.y = m_PositionScale * m_PositionCurve.Evaluate(perc);
            }
            else
            {
                perc = inverseSize * (widget.position.y - panelCorners[0].y);
                pos.x = m_PositionScale * m_PositionCurve.Evaluate(perc);
            }

            widget.localPosition = pos;
            widget.localScale = scale * m_ScaleCurve.Evaluate(perc);

                if (widgets[i] != null)
                {
                    widgets[i].alpha = m_AlphaCurve.Evaluate(perc);
                }
        }
    }

    public void CenterOnChildCallback(SpringPanel.OnFinished onFinished, UICenterOnChild.OnCenterCallback onCenter)
    {
        if (UICenterOnChild != null)
        {
            if (onCenter != null)
            {
                UICenterOnChild.onCenter = onCenter;
            }
            if (onFinished != null)
            {
                UICenterOnChild.onFinished += onFinished;
            }
        }
    }

    /// <summary>
    /// Both handlers are assigned with =, replacing any already set; a null argument leaves that
    /// slot as it was.
    /// </summary>
    public void DragCallback(UIScrollView.OnDragNotification onStarted, UIScrollView.OnDragNotification onEnded)
    {
        if (ScrollView != null)
        {
            if (onStarted != null)
            {
                ScrollView.onDragStarted = onStarted;
            }
            if (onEnded != null)
            {
                ScrollView.onDragFinished = onEnded;
            }
        }
    }

    public void CenterOnChild(string name)
    {
        if (UICenterOnChild != null)
        {
            Transform target = transform.Find(name);
            if (target != null)
            {
                UICenterOnChild.CenterOn(target);
            }
        }
    }

    // Allow users to directely set the transform as an item in the grid rather than name
    public void CenterOnChild(Transform item)
    {
        // Unlike FFGrid, this hands the item to UICenterOnChild.CenterOn rather than moving the
        // panel itself.
        if (UICenterOnChild != null)
        {
            UICenterOnChild.CenterOn(item);
        }
    }

    public void ResetPosition()
    {
        ScrollView.ResetPosition();
    }
    
    /// <summary>
    /// cachedScrollView is read directly here; DoScalePass, which runs first in WrapContent, fills
    /// it through the ScrollView property.
    /// </summary>
    void    DoOffScreenCheck()
    {
        float distCheck = 0f;
        if (cachedScrollView.movement == UIScrollView.Movement.Horizontal)
        {
            distCheck = Mathf.Abs(lastScrollPosition.x - cachedScrollView.transform.position.x) * 10f;
        }
        else
        {
            distCheck = Mathf.Abs(lastScrollPosition.y - cachedScrollView.transform.position.y) * 10f;
        }

        offScreenDistance = offScreenDistance + distCheck;

        // Example: a move of 0.03 world units gives distCheck 0.3, above 0.2, so centering turns
        // off; it turns back on at the first call moving 0.02 or less while not dragging.
        if (distCheck > 0.2f || ScrollView.isDragging)
        {
            UICenterOnChild.enabled = false;
        }
        else
        {
            UICenterOnChild.enabled = true;
        }


        if (offScreenDistance > 1.0f)
        {
            if (offScreenDistance > 2.0f)
            {
                offScreenDistance = 0f;
            }
            else
            {
                offScreenDistance = offScreenDistance - 1f;
            }
        }

        lastScrollPosition = ScrollView.transform.position;
    }
}
