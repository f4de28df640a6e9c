/*
 * Decides, for each touch, whether a drag belongs to a horizontal swipe menu panel or to a
 * vertical scroll view, and forwards NGUI press and drag events to that one target. Start resolves
 * both targets once. OnPress resets the per-touch state. OnDrag adds up movement until it passes a
 * threshold, locks a direction, presses the chosen target and releases the other. Later drags go
 * only to the locked target, a release frees the locked target, and OnDisable frees both if a lock
 * was made.
 */
using UnityEngine;
using UnityEngine.Serialization;

[AddComponentMenu("NGUI/Extension/Swipe Menu/Swipe Menu Drag Scroll View")]
[DisallowMultipleComponent]
public class UISwipeMenuDragScrollView : MonoBehaviour
{
    [Header("~ Swipe Panel ~")]
    [Tooltip("OPTIONAL. The UISwipeMenu panel that is a child if the UISwipeMenu to be dragged.\nThis will be automatically found in parent if left null.")]
    public UISwipeMenuPanel m_SwipePanel;

    [FormerlySerializedAs("m_IgnoreSwipeMenu")]
    [SerializeField]
    [Tooltip("If false, and a swipe panel isn't detected, this component will log an error. Set it to true to specify the swipe menu is optional and disable any error.")]
    private bool m_SwipeMenuDetectIsOptional;

    [Header("~ Scroll View ~")]
    [Tooltip("The UIScrollView that is the target of vertical draggin.")]
    public UIScrollView m_ScrollView;

    /// <summary>
    /// This has no initializer, so it defaults to None and the scroll view is not searched for
    /// unless the mode is changed or the field is assigned.
    /// </summary>
    [SerializeField]
    private UISwipeMenuDragScrollView.AutoDetection m_ScrollAutoDetect;

    [FormerlySerializedAs("m_IgnoreScrollView")]
    [SerializeField]
    [Tooltip("If false, and a scroll view isn't detected, this component will log an error. Set it to true to specify the scroll view is optional and disable any error.")]
    private bool m_ScrollViewDetectIsOptional;

    /// <summary>
    /// Compared by absolute value against the length of the summed drag, so a negative setting acts
    /// like its positive. With 20, a drag of (15, 14) has length about 20.5 and locks horizontal.
    /// </summary>
    [Tooltip("How many NGUI units must be moved before we decide if this is a horizontal or vertical drag.")]
    public float m_DragStartThreshold = 20f;

    [SerializeField]
    private UISwipeMenuDragScrollView.AutoDetection m_SwipeAutoDetect = UISwipeMenuDragScrollView.AutoDetection.ParentOnly;

    /// <summary>
    /// Sum of drag deltas since the last press or release; it only grows while no direction is
    /// locked.
    /// </summary>
    private Vector2 mTotalDrag = Vector2.zero;

    private UISwipeMenuDragScrollView.DirLock mCurrentDirLock = UISwipeMenuDragScrollView.DirLock.NoDirectionLocked;

    /// <summary>
    /// Set when a direction locks and cleared on release; OnDisable uses it to decide whether
    /// targets need releasing.
    /// </summary>
    private bool mPressed = false;

    /// <summary>
    /// Copy of UICamera.lastWorldPosition taken at each press or release, used when the direction
    /// locks.
    /// </summary>
    private Vector3 mLastWorldPosition = Vector3.zero;

    private void Start()
    {
        if (m_SwipePanel == null)
        {
            this.m_SwipePanel = this.GetTarget<UISwipeMenuPanel>(this.m_SwipeAutoDetect, this.m_SwipeMenuDetectIsOptional);
        }
        if (this.m_ScrollView == null)
        {
            this.m_ScrollView = this.GetTarget<UIScrollView>(this.m_ScrollAutoDetect, this.m_ScrollViewDetectIsOptional);
        }

        // Only a scroll view at or below the swipe panel's transform is kept. The walk goes up
        // from the scroll view to the root, and if the panel never appears the scroll view is
        // dropped, so vertical drags and wheel scrolls are then ignored.
        if (this.m_ScrollView != null && this.m_SwipePanel != null)
        {
            bool successfulTarget = false;

            //Check to see if the target we found is actually the child of the swipe panel
            for (Transform scrollViewTrans = m_ScrollView.transform; scrollViewTrans != null; scrollViewTrans = scrollViewTrans.parent)
            {
                if (scrollViewTrans == m_SwipePanel.transform)
                {
                    successfulTarget = true;
                    break;
                }
            }

            if (!successfulTarget)
            {
                this.m_ScrollView = null;
            }
        }

        this.mPressed = false;

    }

    private void OnDisable()
    {
        // Releases both targets, not just the locked one, so neither stays pressed if this object
        // is disabled mid-gesture.
        if (this.mPressed)
        {
            if (this.m_SwipePanel)
            {
                this.m_SwipePanel.Press(false);
            }
            if (this.m_ScrollView)
            {
                this.m_ScrollView.Press(false);
            }
            this.mPressed = false;
        }
    }

    /// <summary>
    /// Only a release forwards Press(false), and only to the target matching the current lock. A
    /// press forwards nothing, because the target is pressed later in OnDrag once the direction is
    /// known. Either way the drag sum and lock reset and the current world position is stored.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (!pressed)
        {
            this.mPressed = false;
        }
        if (this.m_ScrollView && !pressed && this.mCurrentDirLock == UISwipeMenuDragScrollView.DirLock.DirectionIsVertical)
        {
            this.m_ScrollView.Press(pressed);
        }
        if (this.m_SwipePanel && !pressed && this.mCurrentDirLock == UISwipeMenuDragScrollView.DirLock.DirectionIsHorizontal)
        {
            this.m_SwipePanel.Press(pressed);
        }
        this.mTotalDrag = Vector2.zero;
        this.mCurrentDirLock = UISwipeMenuDragScrollView.DirLock.NoDirectionLocked;
        this.mLastWorldPosition = UICamera.lastWorldPosition;
    }

    private void OnDrag(Vector2 delta)
    {
        switch (this.mCurrentDirLock)
        {
            case UISwipeMenuDragScrollView.DirLock.NoDirectionLocked:

                this.mTotalDrag += delta;

                if (mTotalDrag.magnitude > Mathf.Abs(m_DragStartThreshold))
                {
                    this.mPressed = true;

                    // Ties go vertical: (20, 20) fails |x| > |y| and takes the else branch.
                    if (Mathf.Abs(mTotalDrag.x) > Mathf.Abs(mTotalDrag.y))
                    {
                        this.mCurrentDirLock = DirLock.DirectionIsHorizontal;

                        // Sets UICamera.lastWorldPosition to stored plus (stored minus current)
                        // before the chosen target is pressed: stored (0,0,0) and current (30,0,0)
                        // give (-30,0,0). The vertical branch repeats this with the targets
                        // swapped.
                        var diffDrag = mLastWorldPosition - UICamera.lastWorldPosition;

                        UICamera.lastWorldPosition = mLastWorldPosition;

                        UICamera.lastWorldPosition += diffDrag;

                        if (this.m_SwipePanel)
                        {
                            this.m_SwipePanel.Press(true);
                        }
                        // totalDelta is zeroed only while the other target is released, so that
                        // release sees no accumulated movement, then restored for whatever reads
                        // it after this handler.
                        Vector2 backupDelta = UICamera.currentTouch.totalDelta;
                        UICamera.currentTouch.totalDelta = Vector3.zero;
                        
                        if (this.m_ScrollView)
                        {
                            this.m_ScrollView.Press(false);
                        }
                     
                        UICamera.currentTouch.totalDelta = backupDelta;
                    }
                    else
                    {
                        this.mCurrentDirLock = DirLock.DirectionIsVertical;

                        var diffDrag = mLastWorldPosition - UICamera.lastWorldPosition;
                        UICamera.lastWorldPosition = mLastWorldPosition;
                        UICamera.lastWorldPosition += diffDrag;

                        if (this.m_ScrollView)
                        {
                            this.m_ScrollView.Press(true);
                        }

                        Vector2 backupDelta = UICamera.currentTouch.totalDelta;
                        UICamera.currentTouch.totalDelta = Vector2.zero;

                        if (this.m_SwipePanel)
                        {
                            this.m_SwipePanel.Press(false);
                        }

                        UICamera.currentTouch.totalDelta = backupDelta;

                    }

                }

                break;
            case UISwipeMenuDragScrollView.DirLock.DirectionIsHorizontal:

                // Once locked, each drag goes to one target only, and only while this component is
                // active.
                if (this.m_SwipePanel && NGUITools.GetActive(this))
                {
                    this.m_SwipePanel.Drag();
                }
                break;
            case UISwipeMenuDragScrollView.DirLock.DirectionIsVertical:
                if (this.m_ScrollView && NGUITools.GetActive(this))
                {
                    this.m_ScrollView.Drag();
                }
                break;
        }
    }


    /// <summary>
    /// Wheel scrolling ignores the direction lock and goes to the scroll view whenever one is set.
    /// </summary>
    private void OnScroll(float delta)
    {
        if (this.m_ScrollView && NGUITools.GetActive(this))
        {
            this.m_ScrollView.Scroll(delta);
        }
    }


    /// <summary>
    /// The Then modes try the second place only when the first returns null. An error is logged
    /// only when the result is null, the rule is not None and the target is not optional; the null
    /// is returned either way.
    /// </summary>
    private T GetTarget<T>(UISwipeMenuDragScrollView.AutoDetection detection, bool optional) where T : MonoBehaviour
    {
        T t = (T)((object)null);
        switch (detection)
        {
            case UISwipeMenuDragScrollView.AutoDetection.None:
                break;
            case UISwipeMenuDragScrollView.AutoDetection.ParentOnly:
                t = base.GetComponentInParent<T>();
                break;
            case UISwipeMenuDragScrollView.AutoDetection.SiblingsOnly:
                t = this.GetFirstComponentInSiblings<T>();
                break;
            case UISwipeMenuDragScrollView.AutoDetection.ParentThenSiblings:
                t = base.GetComponentInParent<T>();
                if (t == null)
                {
                    t = this.GetFirstComponentInSiblings<T>();
                }
                break;
            case UISwipeMenuDragScrollView.AutoDetection.SiblingsThenParent:
                t = this.GetFirstComponentInSiblings<T>();
                if (t == null)
                {
                    t = base.GetComponentInParent<T>();
                }
                break;
        }
        if (!optional && detection != UISwipeMenuDragScrollView.AutoDetection.None && t == null)
        {
            Debug.LogError(string.Format("Expected to find component of type [{0}] with rule [{1}], but none found.", typeof(T).Name, detection.ToString()), this);
        }
        return t;
    }

    /// <summary>
    /// Checks the parent's children in order, this object included, and returns the first match;
    /// with no parent it returns null.
    /// </summary>
    private T GetFirstComponentInSiblings<T>() where T : MonoBehaviour
    {
        T result = (T)((object)null);
        if (base.transform.parent != null)
        {
            for (int i = 0; i < base.transform.parent.childCount; i++)
            {
                result = base.transform.parent.GetChild(i).GetComponent<T>();
                if (result != null)
                {
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Unity saves these by numeric value, so reordering or inserting members changes what existing
    /// scenes and prefabs select.
    /// </summary>
    private enum AutoDetection
    {
        None,
        SiblingsOnly,
        ParentOnly,
        SiblingsThenParent,
        ParentThenSiblings
    }

    private enum DirLock
    {
        NoDirectionLocked,
        DirectionIsHorizontal,
        DirectionIsVertical
    }
}
