/*
 * Acts as a UIWidget that relays four notifications, gaining or losing focus and gaining or losing
 * targeting, to every ISwipeMenuPanel component on its own GameObject. It also passes press and
 * drag input on to a UIScrollView on its direct parent. Each public notification method builds its
 * static delegate on first use and hands it to InvokeAll, which runs it on each receiver found by
 * GetPanelList.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Extension/Swipe Menu/Swipe Menu Panel")]
[DisallowMultipleComponent]
public class UISwipeMenuPanel : UIWidget
{
    private delegate void UISwipeMenuPanelFunction(ISwipeMenuPanel func);

    private List<ISwipeMenuPanel> mList = null;

    /// <summary>
    /// These are static and created once on first use, so all panels share one delegate per
    /// notification instead of allocating one per call.
    /// </summary>
    private static UISwipeMenuPanel.UISwipeMenuPanelFunction gainedFocusFunction;

    private static UISwipeMenuPanel.UISwipeMenuPanelFunction lostFocusFunction;

    private static UISwipeMenuPanel.UISwipeMenuPanelFunction gainedTargetingFunction;

    private static UISwipeMenuPanel.UISwipeMenuPanelFunction lostTargetingFunction;

    /// <summary>
    /// Reuses a single list per panel, cleared and refilled on every call, so the returned list
    /// only reflects the latest lookup; 2 is just its starting capacity.
    /// </summary>
    private List<ISwipeMenuPanel> GetPanelList()
    {
        if (this.mList == null)
        {
            this.mList = new List<ISwipeMenuPanel>(2);
        }
        this.mList.Clear();
        base.GetComponents<ISwipeMenuPanel>(this.mList);
        return this.mList;
    }

    private void InvokeAll(UISwipeMenuPanel.UISwipeMenuPanelFunction func)
    {
        if (func == null)
        {
            return;
        }
        foreach (ISwipeMenuPanel current in this.GetPanelList())
        {
            func(current);
        }
    }

    public void GainedFocus()
    {
        if (UISwipeMenuPanel.gainedFocusFunction == null)
        {
            UISwipeMenuPanel.gainedFocusFunction = new UISwipeMenuPanel.UISwipeMenuPanelFunction(UISwipeMenuPanel.YesGainedFocus);
        }
        this.InvokeAll(UISwipeMenuPanel.gainedFocusFunction);
    }


    public void LostFocus()
    {
        if (UISwipeMenuPanel.lostFocusFunction == null)
        {
            UISwipeMenuPanel.lostFocusFunction = new UISwipeMenuPanel.UISwipeMenuPanelFunction(UISwipeMenuPanel.YesLostFocus);
        }
        this.InvokeAll(UISwipeMenuPanel.lostFocusFunction);
    }


    public void GainedTargeting()
    {
        if (UISwipeMenuPanel.gainedTargetingFunction == null)
        {
            UISwipeMenuPanel.gainedTargetingFunction = new UISwipeMenuPanel.UISwipeMenuPanelFunction(UISwipeMenuPanel.YesGainTargeting);
        }
        this.InvokeAll(UISwipeMenuPanel.gainedTargetingFunction);
    }


    public void LostTargeting()
    {
        if (UISwipeMenuPanel.lostTargetingFunction == null)
        {
            UISwipeMenuPanel.lostTargetingFunction = new UISwipeMenuPanel.UISwipeMenuPanelFunction(UISwipeMenuPanel.YesLostTargeting);
        }
        this.InvokeAll(UISwipeMenuPanel.lostTargetingFunction);
    }

    /// <summary>
    /// Only the immediate parent is checked for a UIScrollView. With no parent, or no scroll view
    /// on it, the call does nothing; Press follows the same rule.
    /// </summary>
    public void Drag()
    {
        var trans = transform.parent;

        if (trans == null)
        {
            return;
        }

        var scrollView = trans.GetComponent<UIScrollView>();

        if (scrollView == null)
        {
            return;
        }

        scrollView.Drag();
    }

    public void Press(bool pressed)
    {
        var trans = transform.parent;

        if (trans == null)
        {
            return;
        }

        var scrollView = trans.GetComponent<UIScrollView>();

        if (scrollView == null)
        {
            return;
        }

        scrollView.Press(pressed);

    }


    private static void YesGainedFocus(ISwipeMenuPanel receiver)
    {
        receiver.GainedFocus();
    }

    private static void YesLostFocus(ISwipeMenuPanel receiver)
    {
        receiver.LostFocus();
    }

    private static void YesGainTargeting(ISwipeMenuPanel receiver)
    {
        receiver.GainedTargeting();
    }

    private static void YesLostTargeting(ISwipeMenuPanel receiver)
    {
        receiver.LostTargeting();
    }



}
