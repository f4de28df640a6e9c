/*
 * Reshapes an NGUI scroll list every frame: each child's world position along the scroll axis
 * becomes a fraction of the clipping panel's length, and three curves turn that fraction into a
 * sideways offset, a scale and an alpha. Init caches the children and their UIWidgets and reruns
 * when the child count changes, after NewList, and after a re-enable, since OnDisable drops the
 * caches. Awake finds the scroll view and panel in the parents, and LateUpdate needs both. The
 * centering methods act only when a UICenterOnChild sits on this object.
 */
using UnityEngine;

public class FFGrid : MonoBehaviour
{
    public  AnimationCurve  m_Curve;
    public  AnimationCurve  m_AlphaCurve;
    public  AnimationCurve  m_PositionCurve;

    public  float           m_PositionScale = 1.0f;

    /// <summary>
    /// Optional; repositioned at the start of every LateUpdate so the curves work on a fresh
    /// layout.
    /// </summary>
    [SerializeField]
                            UITable m_UpdateTable;

    [SerializeField]
	public                  bool    m_SlideInOnInit = true;

    private                 UIScrollView    cachedScrollView;
	private                 UIPanel         cachedPanel;
	private                 Vector3[]       panelCorners = null;
	private                 Transform       gridTransform = null;
	private                 float           inverseSize;
	private                 UICenterOnChild centerOnChild;
    private                 Transform[]     gridElements;
    private                 UIWidget[]      widgets;
    private                 Vector3         lastScrollPosition = Vector3.zero;
    private                 bool            needsInit = true;
    /// <summary>
    /// Gains ten times each frame's scroll movement; DoOffScreenCheck brings it back to 1 or less
    /// after each addition.
    /// </summary>
    private                 float           offScreenDistance;

    public                  UICenterOnChild UICenterOnChild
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

    public                  UIScrollView    ScrollView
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

    void                    Awake()
    {
        gridTransform = GetComponent<Transform>();
        cachedScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        cachedPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    void                    OnDisable()
    {
        gridElements = null;
        widgets = null;
    }

	void                    LateUpdate()
	{
        // Ensure table is up to date
        if (m_UpdateTable != null)
        {
            m_UpdateTable.Reposition();
        }

        Transform gridElement = null;
        float     positionPercentage = 0f;
        int       i = 0;

		Vector3 gridScale = Vector3.one;

        // widgets is indexed by child position, so it is rebuilt whenever its length no longer
        // matches the child count.
        if ((widgets == null) || (gridTransform.childCount != widgets.Length) || needsInit == true)
        {
            // Get all scalable widgets
            Init();
        }

        panelCorners = cachedPanel.worldCorners;

        if (cachedScrollView.movement == UIScrollView.Movement.Horizontal)
        {
            // One over the panel's world length between opposite corners 0 and 2 on the scroll
            // axis.
            inverseSize = 1f / ((panelCorners[2].x) - (panelCorners[0].x));
        }
        else
        {
            inverseSize = 1f / ((panelCorners[2].y) - (panelCorners[0].y));
        }

		for (i = 0; i < gridTransform.childCount; ++i)
		{
			gridElement = gridTransform.GetChild(i);

			Vector3 pos = gridElement.localPosition;

            if (cachedScrollView.movement == UIScrollView.Movement.Horizontal)
                {
                    // Example: corners at x = -2 and x = 2 give inverseSize 0.25, so a child at
                    // world x 1 samples the curves at (1 + 2) * 0.25 = 0.75; children outside the
                    // panel sample below 0 or above 1.
                    positionPercentage = (inverseSize * (gridElement.position.x - panelCorners[0].x));
                    pos.y = m_PositionScale * m_PositionCurve.Evaluate(positionPercentage);
                }
                else
                {
                    positionPercentage = (inverseSize * (gridElement.position.y - panelCorners[0].y));
                    pos.x = m_PositionScale * m_PositionCurve.Evaluate(positionPercentage);
                }

            gridElement.localPosition = pos;
            gridElement.localScale = gridScale * m_Curve.Evaluate(positionPercentage);

            if (widgets[i] != null)
            {
                widgets[i].alpha = m_AlphaCurve.Evaluate(positionPercentage);
            }
        }

        DoOffScreenCheck();
	}

	public                  void    Init()
	{
        Transform   gridElement = null;
        int         count = gridTransform.childCount;

		gridElements = new Transform[count];
		widgets = new UIWidget[count];

        for (int i = 0; i < count; ++i)
		{
			gridElements[i] = gridElement = gridTransform.GetChild(i);
            widgets[i] = gridElement.GetComponent<UIWidget>();
		}

        // Move the scroll view off screen then slide in.
        if (m_SlideInOnInit)
        {
            // The spring's target is the position before the shift; the next line drops the view
            // by its content height, so the spring pulls it back up into place.
            SpringPanel.Begin(cachedScrollView.panel.gameObject, cachedScrollView.transform.localPosition, 10).strength = 10;
            cachedScrollView.transform.localPosition = new Vector3(cachedScrollView.transform.localPosition.x, cachedScrollView.transform.localPosition.y - cachedScrollView.bounds.size.y, 0f);
        }

        // Taken after the shift, so the jump is not added to offScreenDistance by the next check.
        lastScrollPosition = cachedScrollView.transform.position;
        needsInit = false;
    }

    public                  void    ResetPosition()
    {
        if (cachedScrollView != null)
        {
            cachedScrollView.ResetPosition();
        }
    }

    public                  void    NewList()
    {
        needsInit = true;
    }

    void                    DoOffScreenCheck()
    {
        if (cachedScrollView != null)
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
            // Example: moving 0.15 world units in one frame adds 1.5; a total of 1.5 drops to 0.5,
            // and anything above 2 resets to 0.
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

            lastScrollPosition = cachedScrollView.transform.position;
        }
    }

    /// <summary>
    /// onCenter replaces any earlier handler, but onFinished is added with +=, so repeated calls
    /// stack finish handlers.
    /// </summary>
    public void CenterOnChildCallback(SpringPanel.OnFinished onFinished, UICenterOnChild.OnCenterCallback onCenter)
    {
        if (UICenterOnChild != null)
        {
            if( onCenter != null )
            {
                UICenterOnChild.onCenter = onCenter;
            }
            if( onFinished != null )
            {
                UICenterOnChild.onFinished += onFinished;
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
    public void CenterOnChild( Transform item )
    {
        // Snaps with no spring while UICenterOnChild is disabled: on the axes the view can scroll,
        // the panel's new local position becomes half the clip width on x minus the item's local
        // position. Example: clip width 400, item at x 600 and panel at x 0 give an offset of
        // -400. clipOffset is set to the negated panel position so the clipped area stays put on
        // screen.
        if (UICenterOnChild != null)
        {
            UICenterOnChild.enabled = false;
            UIPanel panel = ScrollView.panel;
            Vector4 pc = panel.finalClipRegion;
            Vector3 bounds = new Vector3(pc.z * 0.5f, 0, 0);
            Transform pt = panel.cachedTransform;
            Vector3 offset = bounds - item.localPosition - pt.localPosition;
            if (!ScrollView.canMoveHorizontally) offset.x = 0f;
            if (!ScrollView.canMoveVertically) offset.y = 0f;
            offset.z = 0f;
            ScrollView.panel.cachedTransform.localPosition += offset;
            ScrollView.panel.clipOffset = -ScrollView.panel.cachedTransform.localPosition;
            // Recorded so this jump is not counted as scrolling by DoOffScreenCheck.
            lastScrollPosition = cachedScrollView.transform.position;
            UICenterOnChild.enabled = true;
        }
    }
}
