/*
 * Forwards NGUI press, drag and scroll events received by this object to an FFNGUIScrollView. The
 * target comes from the scrollView field or, from Start on, from a search of the parents; autoFind
 * marks a target that came from or matches that search, and such a target is looked up again on
 * release, so moving the object under another scroll view retargets it.
 */
using UnityEngine;

public class FFNGUIDragScrollView : MonoBehaviour
{
    public FFNGUIScrollView scrollView;

    [SerializeField]
    [HideInInspector]
    private FFNGUIScrollView draggablePanel;

    private Transform cachedTransform;
    private FFNGUIScrollView lastScrollView;
    private bool autoFind;
    private bool started;

    void OnEnable()
    {
        cachedTransform = transform;

        // Moves a value left in the hidden draggablePanel field into scrollView and clears the old
        // field.
        if (scrollView == null && draggablePanel != null)
        {
            scrollView = draggablePanel;
            draggablePanel = null;
        }

        if (started)
        {
            if (autoFind || lastScrollView == null)
            {
                FindScrollView();
            }
        }
    }

    void Start()
    {
        started = true;
        FindScrollView();
    }

    void FindScrollView()
    {
        FFNGUIScrollView sv = NGUITools.FindInParents<FFNGUIScrollView>(cachedTransform);

        if (scrollView == null || (autoFind && sv != scrollView))
        {
            scrollView = sv;
            autoFind = true;
        }
        else if (scrollView == sv)
        {
            autoFind = true;
        }

        lastScrollView = scrollView;
    }

    void OnPress(bool pressed)
    {
        // If scrollView was changed from outside since the last search, the new value is kept and
        // automatic lookup stops.
        if (autoFind && lastScrollView != scrollView)
        {
            lastScrollView = scrollView;
            autoFind = false;
        }

        if (scrollView && enabled && NGUITools.GetActive(gameObject))
        {
            scrollView.Press(pressed);

            if (!pressed && autoFind)
            {
                scrollView = NGUITools.FindInParents<FFNGUIScrollView>(cachedTransform);
                lastScrollView = scrollView;
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (scrollView && NGUITools.GetActive(this))
        {
            scrollView.Drag();
        }
    }

    void OnScroll(float delta)
    {
        if (scrollView && NGUITools.GetActive(this))
        {
            scrollView.Scroll(delta);
        }
    }
}
