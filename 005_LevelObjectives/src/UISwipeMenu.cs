/*
 * Arranges the child UISwipeMenuPanel objects of an NGUI scroll view in one horizontal row and
 * tracks which panel is targeted and which is focused. OnPanelFocusChangeLocal runs from Awake,
 * OnEnable, Update and most lookup methods. It rescans the children, and if their set, order or
 * size changed it resizes and places them, then snaps the menu onto the focused panel.
 * UICenterOnChild callbacks drive swipes: onCenter sets targetPanel and raises the started event,
 * and onFinished promotes it to focusedPanel and raises the complete event. oldPanels keeps the
 * last laid-out list for the lookup methods to search.
 */
using static jf;
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Extension/Swipe Menu/Swipe Menu")]
[ExecuteInEditMode]
[RequireComponent(typeof(UIPanel), typeof(UIScrollView), typeof(UICenterOnChild)), DisallowMultipleComponent]
public class UISwipeMenu : MonoBehaviour {
    #region Variables
    [SerializeField,
        Tooltip("The size of this widget is used to determine the size of the UISwipeMenuPanels.")]
    private UIWidget m_SizeWidget;
    /// <summary>
    /// Zero means panels are spaced by the size widget's width; any other value is used through
    /// Mathf.Abs, so its sign is ignored.
    /// </summary>
    [SerializeField,
        Tooltip("Set to a none zero value to force a fixed spacing between panels.")]
    private int m_PanelWidth;
    /// <summary>
    /// Last seen m_PanelWidth, so that an edit to the serialized value forces a relayout on the
    /// next pass.
    /// </summary>
    private int mPanelWidth;
    
    private UIPanel panel;
    private UIScrollView scrollView;
    private UICenterOnChild centerOnChild;

    /// <summary>
    /// Scratch list rebuilt on each pass; it swaps with oldPanels at the end of a pass, so both
    /// allocations are reused.
    /// </summary>
    private List<UISwipeMenuPanel> panels;
    private List<UISwipeMenuPanel> oldPanels;
    /// <summary>
    /// Every child with a UISwipeMenuPanel, including disabled ones, so all of them get resized
    /// even if they are not laid out.
    /// </summary>
    private List<UISwipeMenuPanel> tempPanels;
    /// <summary>
    /// Forces a full relayout on the next pass. Set on enable and by CenterOnPanelNow, and left
    /// true after any pass that found a change.
    /// </summary>
    private Boolean forceUpdate;

    private UISwipeMenuPanel focusedPanel;
    private UISwipeMenuPanel targetPanel;
    #endregion

    #region Event Delegates
    public delegate void SwipeMenuFocusChangeDelegate(UISwipeMenuPanel panel);

    [NonSerialized]
    private SwipeMenuFocusChangeDelegate OnFocusChangeStartedLocal;
    /// <summary>
    /// Removing before adding means a handler subscribed twice is still invoked only once.
    /// </summary>
    public event SwipeMenuFocusChangeDelegate OnFocusChangeStarted {
        add {
            OnFocusChangeStartedLocal -= value;
            OnFocusChangeStartedLocal += value;
        }
        remove { OnFocusChangeStartedLocal -= value; }
    }

    [NonSerialized]
    private SwipeMenuFocusChangeDelegate OnFocusChangeCompleteLocal;
    public event SwipeMenuFocusChangeDelegate OnFocusChangeComplete {
        add {
            OnFocusChangeCompleteLocal -= value;
            OnFocusChangeCompleteLocal += value;
        }
        remove { OnFocusChangeCompleteLocal -= value; }
    }
    #endregion

    #region Unity Functions
    /// <summary>
    /// Forces the panel and scroll view settings the layout relies on: horizontal movement, a
    /// centered content pivot and no clipping.
    /// </summary>
    private void Awake() {
        mPanelWidth = m_PanelWidth;
        panels = new List<UISwipeMenuPanel>(16);
        oldPanels = new List<UISwipeMenuPanel>(16);
        tempPanels = new List<UISwipeMenuPanel>(16);

        panel = GetComponent<UIPanel>();
        panel.clipping = UIDrawCall.Clipping.None;
        panel.cullWhileDragging = false;
        panel.softBorderPadding = false;

        scrollView = GetComponent<UIScrollView>();
        scrollView.contentPivot = UIWidget.Pivot.Center;
        scrollView.movement = UIScrollView.Movement.Horizontal;
        scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;

        centerOnChild = GetComponent<UICenterOnChild>();
        centerOnChild.onCenter += OnPanelCentered;
        centerOnChild.onFinished += OnPanelCenterFinished;

        OnPanelFocusChangeLocal();
    }

    private void OnEnable() {
        forceUpdate = true;
        OnPanelFocusChangeLocal();
    }

    private void OnDisable() {
        
    }

    private void Update() {
        OnPanelFocusChangeLocal();
    }

    /// <summary>
    /// Examples: m_PanelWidth -300 gives 300; 0 with a 512-wide size widget gives 512; 0 with no
    /// widget gives 0.
    /// </summary>
    public int PanelWidth {
        get {
            if (m_PanelWidth == 0) {
                if (m_SizeWidget) {
                    return m_SizeWidget.width;
                }
                return 0;
            }
            return Mathf.Abs(m_PanelWidth);
        }
    }
    #endregion

    #region Local Unity Function Wrappers
    private void OnPanelFocusChangeLocal() {
        // Without a size widget, disabling the component stops Update from calling this again
        // every frame.
        if (m_SizeWidget == null) {
            Debug.LogError(axu(375895150));
            enabled = false;
            return;
        }

        // The lists exist only after Awake has run.
        if (panels == null) {
            return;
        }
        
        // Fill `panels` with all active panels. These will be the panels layed out, so any children inactive will
        // be disabled.

        panels.Clear();
        tempPanels.Clear();

        for (int i = 0; i < transform.childCount; i++) {
            Transform trans = transform.GetChild(i);
            UISwipeMenuPanel panel = trans.GetComponent<UISwipeMenuPanel>();
            
            // A child that is inactive or lacks an enabled panel is deactivated. A disabled panel
            // still reaches tempPanels below.
            if (panel == null || !panel.enabled || !trans.gameObject.activeSelf) {
                trans.gameObject.SetActive(false);
            } else {
                panels.Add(panel);
            }
            
            if (panel) {
                tempPanels.Add(panel);
            }
        }

        // Check if we actually need to update the panel layout.
        
        Boolean needsMoreWork = false;

        // The comparison depends on order, so the same panels in a new order also trigger a
        // relayout.
        if (oldPanels.Count == panels.Count) {
            for (int i = 0; i < oldPanels.Count; i++) {
                if (oldPanels[i] != panels[i]) {
                    needsMoreWork = true;
                    break;
                }
            }
        } else {
            needsMoreWork = true;
        }

        if (mPanelWidth != m_PanelWidth) {
            mPanelWidth = m_PanelWidth;
            needsMoreWork = true;
        }

        // The size check runs only when nothing else has changed yet.
        if (!needsMoreWork) {
            for (int i = 0, iL = tempPanels.Count; i < iL; i++) {
                UISwipeMenuPanel panel = tempPanels[i];
                if (panel.width != m_SizeWidget.width || panel.height != m_SizeWidget.height) {
                    needsMoreWork = true;
                    break;
                }
            }
        }

        if (!(needsMoreWork || forceUpdate)) {
            tempPanels.Clear();
            return;
        }

        // Resize all panels to match the size widget.

        for (int i = 0; i < tempPanels.Count; i++) {
            UISwipeMenuPanel panel = tempPanels[i];
            panel.SetDimensions(m_SizeWidget.width, m_SizeWidget.height);
            panel.MarkAsChanged();   
        }

        // Layout all `panels`, generally aligning them all horizontally.
        
        for (int i = 0, iL = panels.Count; i < iL; i++) {
            UISwipeMenuPanel panel = panels[i];
            Transform trans = panel.transform;
            Vector3 pos = trans.localPosition;
            // Example: with PanelWidth 400, three panels land at x = 0, 400 and 800.
            pos.x = i * PanelWidth;
            trans.localPosition = pos;
            panel.MarkAsChanged();
        }

        // Try to find a new `focusedPanel`, by cascading down the list of possible panels.

        UISwipeMenuPanel newPanel =
            targetPanel ?? focusedPanel ?? ListUtil.FirstOrDefault<UISwipeMenuPanel>(panels);
        // Prefers the panel a swipe is heading to, then the current focus, then the first panel. A
        // choice that is no longer laid out is dropped.
        if (!(panels.Contains(newPanel))) {
            newPanel = null;
        }

        if (newPanel == null) {
            targetPanel = null;
            focusedPanel = null;

            transform.localPosition = Vector3.zero;
        } else {
            int pos = panels.IndexOf(newPanel);
            // Example: index 2 with width 400 moves the menu to x = -800, which puts that panel at
            // the origin. The SpringPanel is disabled so that a running spring cannot pull the
            // menu away from this snap.
            transform.localPosition = new Vector3(pos * -PanelWidth, 0, 0);
            
            SpringPanel spring = GetComponent<SpringPanel>();
            if (spring != null) {
                spring.enabled = false;
            }

            focusedPanel = newPanel;
            targetPanel = null;
            
            // Runs on every relayout, even when the same panel was already focused.
            focusedPanel.GainedFocus();
            if (OnFocusChangeCompleteLocal != null) {
                OnFocusChangeCompleteLocal(focusedPanel);
            }
        }

        // Reset cache for performance reasons.

        List<UISwipeMenuPanel> temp = oldPanels;
        oldPanels = panels;
        panels = temp;
        panels.Clear();
        tempPanels.Clear();

        // A pass that found changes leaves forceUpdate set, so the next call lays everything out
        // once more.
        forceUpdate = needsMoreWork;

        // Sent to this object and all its children; a missing receiver is not an error.
        this.BroadcastMessage(axu(375731298), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// onCenter callback. Focus is dropped as soon as centering starts, and a null object means
    /// nothing is being centered.
    /// </summary>
    private void OnPanelCentered(GameObject go) {
        if (focusedPanel != null) {
            focusedPanel.LostFocus();
            focusedPanel = null;
        }
        
        if (go == null) {
            targetPanel = null;
            return;
        }
        
        UISwipeMenuPanel newPanel = go.GetComponent<UISwipeMenuPanel>();

        // Send out lost or gain targeting events.

        if (targetPanel != newPanel) {
            if (targetPanel != null) {
                targetPanel.LostTargeting();
            }

            if (newPanel != null) {
                newPanel.GainedTargeting();
                if (OnFocusChangeStartedLocal != null) {
                    OnFocusChangeStartedLocal(newPanel);
                }
            }
        }

        targetPanel = newPanel;
    }

    /// <summary>
    /// onFinished callback. With no target, focus stays null and no event fires.
    /// </summary>
    private void OnPanelCenterFinished() {
        focusedPanel = targetPanel;
        targetPanel = null;

        if (focusedPanel != null) {
            focusedPanel.GainedFocus();
            if (OnFocusChangeCompleteLocal != null) {
                OnFocusChangeCompleteLocal(focusedPanel);
            }
        }
    }
    #endregion

    #region Accessors
    /// <summary>
    /// Refreshes the layout first, so panels that are inactive or are not children return false.
    /// The move is animated, and focus arrives later through the callbacks.
    /// </summary>
    public Boolean CenterOnPanel(UISwipeMenuPanel panel) {
        if (panel == null) {
            return false;
        }

        OnPanelFocusChangeLocal();

        if (!oldPanels.Contains(panel)) {
            return false;
        }

        centerOnChild.CenterOn(panel.transform);
        return true;
    }

    public Boolean CenterOnPanelNow(UISwipeMenuPanel panel) {
        if (panel == null) {
            return false;
        }

        OnPanelFocusChangeLocal();

        if (!oldPanels.Contains(panel)) {
            return false;
        }

        // If CenterOn has raised onCenter, targetPanel is this panel, so the forced pass below
        // snaps straight to it and raises the complete event.
        centerOnChild.CenterOn(panel.transform);
        forceUpdate = true;
        OnPanelFocusChangeLocal();
        return true;
    }

    public UISwipeMenuPanel FocusedPanel {
        get { return focusedPanel; }
    }

    public UISwipeMenuPanel TargetPanel {
        get { return targetPanel; }
    }

    /// <summary>
    /// Matches on the GameObject name and returns the first match in layout order.
    /// </summary>
    public UISwipeMenuPanel GetPanelFromName(String name) {
        if (name == null || oldPanels == null) {
            return null;
        }

        OnPanelFocusChangeLocal();

        for (int i = 0; i < oldPanels.Count; i++) {
            UISwipeMenuPanel panel = oldPanels[i];
            if (panel == null) {
                continue;
            }

            if (panel.name == name) {
                return panel;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first laid-out panel whose GameObject has any ISwipeMenuPanel component of type
    /// T. The two-slot list is reused for each panel.
    /// </summary>
    public UISwipeMenuPanel GetPanelFromType<T>() where T : ISwipeMenuPanel {
        OnPanelFocusChangeLocal();
        List<ISwipeMenuPanel> temp = new List<ISwipeMenuPanel>(2);

        for (int i = 0; i < oldPanels.Count; i++) {
            UISwipeMenuPanel panel = oldPanels[i];
            if (panel == null) {
                continue;
            }

            temp.Clear();
            panel.GetComponents<ISwipeMenuPanel>(temp);
            for (int j = 0; j < temp.Count; j++) {
                ISwipeMenuPanel comp = temp[j];
                if (comp is T) {
                    return panel;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The fractional index of the centered panel. Example: x = -600 with width 400 gives 1.5,
    /// halfway between the second and third panels.
    /// </summary>
    public float Position {
        get { return -transform.localPosition.x / PanelWidth; }
    }
    #endregion
}
