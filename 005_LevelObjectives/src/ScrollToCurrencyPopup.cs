/*
 * Popup that stores a transition callback and runs it when the popup closes. Its store button
 * sends the player to the currency header of the main menu. The popup will not open without a
 * callback, and HideMenu fires the callback once and then clears it.
 */
using UnityEngine;

public class ScrollToCurrencyPopup : UISingletonScreen<ScrollToCurrencyPopup> {
    private System.Action m_TransitionEvent;
    protected override string m_ScreenName { get { return base.name; } }

    public void ShowScrollToCurrencyPopup(int price, System.Action transitionEvent) {
        m_TransitionEvent = transitionEvent;
        ShowMenu();
   }

    public void OnClick_StoreButton()
    {
        // The main menu counts either when it is somewhere in the stack or when it is the top
        // screen.
        if (UIScreenBase.IsScreenInStack(UISingletonScreen<SwipeMainMenu>.Instance) ||
            UIScreenBase.TopScreen == UISingletonScreen<SwipeMainMenu>.Instance)
        {
            // Remove everything above main menu
            while (UIScreenBase.TopScreen != UISingletonScreen<SwipeMainMenu>.Instance)
            {
                // Each HideMenu call is expected to pop the top screen; otherwise this loop would
                // not end.
                UIScreenBase.TopScreen.HideMenu();
            }
            // Scroll to currency header
            UISingletonScreen<SwipeMainMenu>.Instance.ScrollToCurrencyHeader();
        }
        else
        {
            Debug.LogError("Store should only be accessed by the main menu.");
            HideMenu();
        }
    }
        
    public override void ShowMenu() {
        if (m_TransitionEvent == null) {
            Debug.LogError("Missing Callback");
            return;
        }

        base.ShowMenu();
    }
    
    public override void HideMenu() {
        // The base hide runs first, so the callback sees this popup already closed.
        base.HideMenu();
        if (m_TransitionEvent != null) {
            m_TransitionEvent();
        }

        // The callback is cleared after it runs, so a second HideMenu does not fire it again.
        m_TransitionEvent = null;
    }
}
