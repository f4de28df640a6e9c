using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Provides ability to push the UI element this is attached to into the
/// foreground by temporarily changing it's depth and parenting it underneath
/// a panel that is higher in the draw order.  It supports multiple pushes
/// so that the tag can be pushed under itself multiple times.
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class TutorialTagHighlight : TutorialTag {

    private UIWidget m_DepthWidget; // high depth widget that the target is parented under based off of the widget
    private UIPanel m_DepthPanel; // panel attached to the intermediate parent
    private UIWidget m_Widget; // added this for speed but really it's cached to save on the GetComponent call
    /// <summary>
    /// Each entry is the offset of one push. Pops subtract them in reverse order. The stack is
    /// non-empty exactly while the temporary parent exists.
    /// </summary>
    private Stack<int> m_DepthStack = new Stack<int>(); // contains the current depth offset

	//--------------------------------------------------------------------------------
	// PUBLIC FUNCTIONS
	//--------------------------------------------------------------------------------

    /// <summary>
    /// Used to get at this as a UIWidget, so writing code doesn't required too many GetComponent calls.
    /// </summary>
    public UIWidget Widget {
        get {
            if (m_Widget == null) {
                m_Widget = GetComponent<UIWidget>();

                if (m_Widget == null) {
                    Debug.LogError("[TutorialTagHighlight] Called on game object without UIWidget attached - " + name, gameObject);
                }
            }
            return m_Widget;
        }
    }

    /// <summary>
    /// Returns the number of pushed panels currently.
    /// </summary>
    public int StackCount {
        get {
            return m_DepthStack.Count;
        }
    }

    /// <summary>
    /// Walks up from the widget's parent and returns the nearest ancestor UIPanel, or null when
    /// there is none.
    /// </summary>
    private UIPanel FindParentPanel() {
        for (var z = Widget.transform.parent; z != null; z = z.parent) {
            var panel = z.GetComponent<UIPanel>();
            if (panel) {
                return panel;
            }
        }
        return null;
    }

    /// <summary>
    /// Inserts a widget of the same size in the target's place, adds a panel under it, and
    /// reparents the target under that panel. The panel starts at the depth of the panel that drew
    /// the target, so a push of 1000 over depth 5 draws at 1005.
    /// </summary>
    private void CreateDepthParent() {
        // Must run first: FindParentPanel goes through Widget, which fills m_Widget for the lines
        // below.
        var depth = FindParentPanel().depth;
        m_DepthWidget = NGUITools.AddChild<UIWidget>(transform.parent.gameObject);
        m_DepthWidget.width = m_Widget.width;
        m_DepthWidget.height = m_Widget.height;
        m_DepthWidget.transform.SetSiblingIndex(transform.GetSiblingIndex());
        m_DepthPanel = NGUITools.AddChild<UIPanel>(m_DepthWidget.gameObject);
        m_DepthPanel.depth = depth;
        m_DepthPanel.gameObject.layer = m_Widget.gameObject.layer;
        transform.SetParent(m_DepthPanel.transform);
        // Toggling the panel off and on re-runs OnDisable and OnEnable beneath it, so NGUI
        // components register with the new panel.
        m_DepthPanel.gameObject.SetActive(false);
        m_DepthPanel.gameObject.SetActive(true);

        // ensure that the panel/UIDraggablePanel is provided state as if it was in the correct spot.
        Generic.ForceLayer(m_DepthPanel.gameObject, SingletonMonoBehaviour<UI>.Instance.UICameraFore.gameObject.layer);
    }

    /// <summary>
    /// The target goes back to its original parent and sibling slot before the temporary objects
    /// are destroyed. Destroying them first would take the target with them, since it is their
    /// child.
    /// </summary>
    private void DestroyDepthParent() {
        transform.parent = m_DepthWidget.transform.parent;
        transform.SetSiblingIndex(m_DepthWidget.transform.GetSiblingIndex());
        // Lets the widget find its drawing panel again after the move.
        m_Widget.ParentHasChanged();

        // ensure that the panel/UIDraggablePanel is provided state as if it was in the correct spot.
        Generic.ForceLayer(m_Widget.gameObject, transform.parent.gameObject.layer);

        Destroy(m_DepthPanel.gameObject);
        Destroy(m_DepthWidget.gameObject);
        m_DepthPanel = null;
        m_DepthWidget = null;
    }

    /// <summary>
    /// Presses the panel this is attached to up higher by recursively playing through it's children to
    /// push any panels up by the amount specified.  It also then parents the target under a temporary
    /// UIWidget with a UIPanel on it so that the target can be highlighted above everything it is
    /// going to be overlaying.
    /// </summary>
    public void PushPanelDepthOffset(int offset) {
        if (offset < 0) {
            Debug.LogError("[TutorialTagHighlight] PushPanelDepthOffset being called with a negative offset.");
            return;
        }
        // Only the first push builds the temporary parent. Later pushes stack on it.
        if (m_DepthStack.Count == 0) {
            CreateDepthParent();
        }
        m_DepthStack.Push(offset);
        // The temporary panel is the target's parent, not a child, so it is raised separately
        // below. Inactive child panels are included so they are at the right depth when shown.
        var panels = gameObject.GetComponentsInChildren<UIPanel>(true);
        foreach (var panel in panels) {
            panel.depth = panel.depth + offset;
        }
        m_Widget.SetDirty();
        if (m_DepthPanel) {
            m_DepthPanel.depth += offset;
            m_DepthPanel.SetDirty();
        }
    }

    /// <summary>
    /// Undoes whatever was done in PushPanelDepthOffset(), must be called a matching number of times in order
    /// to fully revert.
    /// </summary>
    public void PopPanelDepthOffset() {
        if (m_DepthStack.Count == 0) {
            Debug.LogError(string.Format("[TutorialTagHighlight] Trying to pop a panel from panel tag {0} when the panel depth stack is empty!", gameObject.name), gameObject); // user error
            return;
        }
        // Subtracts the same amount the matching push added. For example, pushes of 1000 then 10
        // are undone as 10 then 1000.
        int depth = m_DepthStack.Pop();
        var panels = gameObject.GetComponentsInChildren<UIPanel>(true);
        foreach (var panel in panels) {
            panel.depth = panel.depth - depth;
        }
        if (m_DepthPanel) {
            m_DepthPanel.depth -= depth;
        }
        // The last pop puts the target back and removes the temporary parent.
        if (m_DepthStack.Count == 0) {
            DestroyDepthParent();
        }
    }

    /// <summary>
    /// Editor context-menu entries for trying a push and a pop by hand.
    /// </summary>
    [ContextMenu("Test Push 1000")]
    void TestPush() {
        PushPanelDepthOffset(1000);
    }

    [ContextMenu("Test Pop")]
    void TestPop() {
        PopPanelDepthOffset();
    }

}
