using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is the base that all UI Screens should inherit from.
/// It has all the core functionality required by all UI Screens.
/// </summary>
public class UIScreenBase : MonoBehaviour
{
    // Static Variables
    private static List<UIScreenBase> sm_StackUIScreens = new List<UIScreenBase>();
    private static UIScreenBase m_TopScreen = null;

    /// Push the UIScreenBase onto the Stack
    /// <param name="_POS">
    ///     The UIScreenBase object to push onto the Stack
    /// </param>
    private static void PushStack(UIScreenBase _POS)
    {
        sm_StackUIScreens.Add(_POS);
    }

    /// Pop the top UIScreenBase from the Stack
    /// <returns>
    ///     Returns the top UIScreenBase from the Stack
    /// </returns>
    private static UIScreenBase PopStack()
    {
        if (sm_StackUIScreens.Count > 0)
        {
            UIScreenBase l_UIScreenBase = sm_StackUIScreens[sm_StackUIScreens.Count - 1];
            sm_StackUIScreens.RemoveAt(sm_StackUIScreens.Count - 1);
            return l_UIScreenBase;
        }
        // An empty stack returns null, and callers check for it.
        return null;
    }

    /// This Function will let you push the UIScreenBase onto the top of the stack
    ///     'without' showing the UIScreenBase
    ///     
    /// <param name="_POS">
    ///     The UIScreenBase Object you want to push onto the stack without the user seeing it
    /// </param>
    public static void PushWithoutShowing(UIScreenBase _POS)
    {
        {
            // The screen becomes the one restored when the current top hides, or the one shown by
            // ShowTopStack.
            PushStack(_POS);
        }
    }
    
    /// Allows you to show the UIScreenBase that is on the top of the stack.
    public static void ShowTopStack()
    {
        // The screen is popped before it is shown, so ShowMenu can push the current top beneath it
        // without this screen appearing in the stack twice.
        UIScreenBase l_UIScreenBase = PopStack();
        if (l_UIScreenBase != null)
        {
            l_UIScreenBase.ShowMenu();
        }
    }

    /// This function will Clear the Stack. There is an option to call HideMenu
    ///     on the top screen as well.
    /// <param name="_CloseMenu">
    ///     This will call 'HideMenu' on the top screen after the stack is cleared.
    /// </param>
    public static void ClearStack(bool _CloseMenu)
    {
        while (sm_StackUIScreens.Count > 0)
        {
            UIScreenBase l_UIScreenBase = PopStack();
            // Screens covered by a non-popup were already hidden. Screens left visible beneath
            // popups are hidden here. Each one is popped first, so its HideMenu finds nothing to
            // restore.
            if (l_UIScreenBase.IsScreenActive == true)
            {
                l_UIScreenBase.HideMenu();
            }
        }

        // The stack is empty by now, so this HideMenu clears TopScreen instead of returning to a
        // previous screen.
        if (_CloseMenu == true && UIScreenBase.TopScreen != null)
        {
            UIScreenBase.TopScreen.HideMenu();
        }
    }

    /// Removed the reference of the UIScreenBase from the Stack
    /// <param name="_POS">
    ///     The UIScreenBase to remove from the stack.
    /// </param>
    private static void RemoveStack(UIScreenBase _POS)
    {
        sm_StackUIScreens.Remove(_POS);
    }

    /// Determins if the passed in UIScreenBase is in the Stack
    /// <param name="_POS">
    ///     The UIScreenBase to check to see if it is in the Stack
    /// </param>
    /// <returns>
    ///     Returns if the passed in UIScreenBase is in the Stack
    /// </returns>
    public static bool IsScreenInStack(UIScreenBase _POS)
    {
        for (int i = 0; i < sm_StackUIScreens.Count; ++i)
        {
            if (sm_StackUIScreens[i] == _POS)
            {
                return true;
            }
        }
        return false;
    }

    // Access to variables
    public static UIScreenBase TopScreen
    {
        get
        {
            return m_TopScreen;
        }
    }

    /// Determins if the UIScreenBase is the TopScreen on the Stack
    public bool IsScreenFocus
    {
        get
        {
            // A screen counts as focused only when it is both active and the top screen.
            if (IsScreenActive == true)
            {
                if (TopScreen == this)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// If true then the screen underneath is not hidden when this screen is shown, it only gets a ViewChange.
    /// This is basically for 'PopUp' style UIScreens.
    /// </summary>
    public bool m_Popup = false;

    /// <summary>
    /// When this is set then the CamController should move the camera here if it's a valid position.
    /// </summary>
    public Transform m_CameraPosition;

    /// <summary>
    /// Back button callback.
    /// </summary>
    protected delegate void BackButtonCallback();

    /// <summary>
    /// Screen show mode.
    /// </summary>
    public enum ScreenShownMode
    {
        MenuForward = 0,
        MenuBack = 1
    }

    /// <summary>
    /// UI object that this is tied to.
    /// </summary>
    private UI m_UIInstance = null;

    /// <summary>
    /// Determines if we are currently showing
    /// </summary>
    private bool m_ScreenActive = false;

    /// <summary>
    /// The current screen shown mode.
    /// </summary>
    private ScreenShownMode m_ScreenShownMode = ScreenShownMode.MenuForward;

    /// <summary>
    /// Gets the UI instance.
    /// </summary>
    /// <value>The user interface instance.</value>
    public UI UiInstance
    {
        get
        {
            // UI.Instance is cached on first use. While it is null, every access tries again.
            if (m_UIInstance == null)
            {
                m_UIInstance = UI.Instance;
            }
            return m_UIInstance;
        }
    }

    /// <summary>
    /// Get the screen name 
    /// </summary>
    /// <value>Returns the Screen Name.</value>
    protected virtual string m_ScreenName
    {
        // The name is passed to DisplayPanel, so subclasses override it with their panel name.
        get { return string.Empty; }
    }

    /// <summary>
    /// Gets the name of the screen.
    /// </summary>
    /// <value>The name of the screen.</value>
    public string ScreenName
    {
        get
        {
            return m_ScreenName;
        }
    }

    /// <summary>
    /// Gets the current screen shown mode.
    /// </summary>
    public ScreenShownMode ShownMode
    {
        get
        {
            return m_ScreenShownMode;
        }
    }

    /// <summary>
    /// Determines if the current screen is on (i.e. visible).
    /// </summary>
    /// <value><c>true</c> if this screen is showing; otherwise, <c>false</c>.</value>
    public bool IsScreenActive
    {
        get
        {
            return m_ScreenActive;
        }
    }

	// Use this for initialization
    public virtual void Awake()
    {
    }

    // Use this for initialization
    public virtual void Start()
    {
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
        // Disabling the object only clears the active flag. The panel, the stack and TopScreen are
        // left untouched.
        m_ScreenActive = false;
    }

    public virtual void ShowMenu()
    {
		m_ScreenActive = true;
        SetBackButton(BackButton);
		DisplayPanel(m_ScreenName, true);

        // Re-showing the current top leaves the stack unchanged.
        if (m_TopScreen != this)
        {
            // Get the current top screen and drop it down
            if (m_TopScreen != null)
            {
                {
                    // The old top is pushed before it is hidden, so its own HideMenu finds itself
                    // in the stack and does not pop and re-show an earlier screen.
                    PushStack(m_TopScreen);

                    if (m_Popup == false)
                    {
                        m_TopScreen.HideMenu();
                    }
                    else
                    {
                        m_TopScreen.ViewChange(false);
                    }
                }
            }

            // This is set only after the old top is hidden, because that HideMenu checks
            // m_TopScreen against itself.
            m_TopScreen = this;
        }

        // HideMenu and CloseMenu cancel this scheduled call, so it does not run on a screen that
        // was closed in the meantime.
        this.InvokeFrameFF(ShowMenu_InvokeNextFrame, 1);
    }

	public virtual void ShowMenu_InvokeNextFrame()
    {
    }

	public virtual void HideMenu()
    {
		this.CancelInvokeFF(ShowMenu_InvokeNextFrame);

		m_ScreenActive = false;
        m_ScreenShownMode = ScreenShownMode.MenuForward;
        DisplayPanel(m_ScreenName, false);

        if (m_TopScreen == this)
        {
            {
                // A screen that is in the stack is being covered by a new top, so the history
                // stays as it is.
                if (IsScreenInStack(this) == false)
                {
                    if (sm_StackUIScreens.Count <= 0)
                    {
                        m_TopScreen = null;
                    }
                    else
                    {
                        UIScreenBase l_PreviousTopScreen = m_TopScreen;

                        // We are going back in the screen hierarchy
                        m_TopScreen = PopStack();
                        if (m_TopScreen != null)
                        {
                            // A popup never hid the screen beneath it and only sent
                            // ViewChange(false), so closing it just sends ViewChange(true).
                            if (l_PreviousTopScreen.m_Popup == false)
                            {
                                // This is set before ShowMenu so the screen's overrides can tell a
                                // Back return from a forward open. HideMenu resets it to
                                // MenuForward.
                                m_TopScreen.m_ScreenShownMode = ScreenShownMode.MenuBack;
                                m_TopScreen.ShowMenu();
                            }
                            else
                            {
                                m_TopScreen.ViewChange(true);
                            }
                            // Only this call restores the Back handler on the popup path, because
                            // ShowMenu is not called there.
                            SetBackButton(m_TopScreen.BackButton);
                        }
                    }
                }
            }
        }
        else
        {
            if (IsScreenInStack(this) == true)
            {
                // A screen hidden while it sits beneath the top is dropped from the history, so
                // Back will skip it. Only its first occurrence is removed.
                RemoveStack(this);
            }
        }
    }

    public virtual void CloseMenu()
    {
        this.CancelInvokeFF(ShowMenu_InvokeNextFrame);

        m_ScreenActive = false;
        DisplayPanel(m_ScreenName, false);

        // Unlike HideMenu, this never looks at the stack. Stacked screens stay in it and nothing
        // is re-shown.
        if (m_TopScreen == this)
        {
            m_TopScreen = null;
        }
    }

    /// <summary>
    /// By default this will simulate the cancel button being pressed which will call HideMenu which
    /// will manage the stack to determine the parent screen we need to push onscreen.
    /// 
    /// Override this function to create your own custom 'Back' button handling
    /// </summary>
    protected virtual void BackButton()
    {
        HideMenu();
    }

    /// <summary>
    /// Sets the back button.
    /// </summary>
    /// <param name="_Callback">_Callback.</param>
    protected virtual void SetBackButton(BackButtonCallback _Callback)
    {
    }

    /// <summary>
    /// Called when we change something and we don't want to switch the entire UIScreen out.
    /// 
    /// i.e. A popup showing down below the dialog.
    /// </summary>
    /// <param name="_MoveToBack">If set to <c>false</c> then we are getting a 'popup' on top of this screen.</param>
    public virtual void ViewChange(bool _MoveToBack)
    {
    }

    /// <summary>
    /// Gets the panel.
    /// </summary>
    /// <returns>The panel.</returns>
    /// <param name="_PanelName">_Panel name.</param>
    protected UIPanel GetPanel(string _PanelName)
    {
        return UiInstance.GetPanel(_PanelName);
        
    }

    /// <summary>
    /// Displays the panel.
    /// </summary>
    /// <returns>The panel.</returns>
    /// <param name="_PanelName">_Panel name.</param>
    /// <param name="_Display">_Enable.</param>
    protected UIPanel DisplayPanel(string _PanelName, bool _Display)
    {
        return UiInstance.DisplayPanel(_PanelName, _Display);
    }

    /// <summary>
    /// Gets the sprite.
    /// </summary>
    /// <returns>The sprite.</returns>
    /// <param name="_SpriteName">_Sprite name.</param>
    protected virtual UISprite GetSprite(string _SpriteName)
    {
        return UiInstance.GetSprite(_SpriteName);
    }

    /// <summary>
    /// Gets the texture.
    /// </summary>
    /// <returns>The texture.</returns>
    /// <param name="_TextureName">_Texture name.</param>
    protected virtual UITexture GetTexture(string _TextureName)
    {
        return UiInstance.GetTexture(_TextureName);
    }

    /// <summary>
    /// Gets the label.
    /// </summary>
    /// <returns>The label.</returns>
    /// <param name="_TextName">_Text name.</param>
    protected virtual UILabel GetLabel(string _TextName)
    {
        return UiInstance.GetLabel(_TextName);
    }

    /// <summary>
    /// Gets the button.
    /// </summary>
    /// <returns>The button.</returns>
    /// <param name="_ButtonName">_Button name.</param>
    protected virtual UIButton GetButton(string _ButtonName)
    {
        return UiInstance.GetButton(_ButtonName);
    }
}
