using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// BE CAREFUL - DO NOT CHANGE NAMES OF GAME OBJECTS IN PANELS USING A TAB SET-UP.  These game objects
/// will have the panel name prepended to them  when checking for targets in the ZoomController.
/// </summary>
public class SwipeMainMenu : UISingletonScreen<SwipeMainMenu>, IMessageManagerSpace
{
	// Private delegates
    private event OnPanelChangedHandler m_PanelChanged;


    /// <summary>
    /// SerializedObjects
    /// </summary>
	[SerializeField] UISwipeMenu m_SwipeMenu;
	[SerializeField] UISwipeMenuPanel m_StorePanel;
	[SerializeField] UICenterOnChildOffset m_StoreCenterOnChildOffset;
	[SerializeField] Transform m_CurrencyHeader;
	[SerializeField] Transform m_KudosHeader;
	[SerializeField] GameObject m_ClickBlocker;


    private MainMenuPanelController[] m_PanelControllers; // List of each individual main menu controller
    private MainMenuPanelController m_PanelToShow;

    private Coroutine m_ShowRoutine;


    /// <summary>
    /// Delegate descriptions
    /// </summary>
	public delegate void OnPanelChangedHandler (UISwipeMenuPanel p);


    /// <summary>
    /// Setters and getters
    /// </summary>
	public event OnPanelChangedHandler OnPanelChanged { add {m_PanelChanged += value;} remove {m_PanelChanged -= value;} }
	protected override string m_ScreenName { get { return name; } }
	public UISwipeMenu SwipeMenu { get { return m_SwipeMenu; } }
	public GameObject ClickBlocker { get { return m_ClickBlocker; } }


    // CurrentlyFocusedPanel - Returns the main menu panel with focus
    public MainMenuPanelController CurrentlyFocusedPanel { get { return m_FocusedPanel; } }

    MainMenuPanelController m_FocusedPanel;
    bool m_FirstShow = true;

	// MessageManagerSpaceName - Where we want the MessageBox to go
	public string MessageManagerSpaceName {
		get {
			// if we are focused on a panel, use messages from that panel
			if (m_FocusedPanel != null) {
				return m_FocusedPanel.MessageManagerSpaceName;
			}

			return null;
		}
	}


	// AllowMessageManagerMessages - disallow MessageBox messages if we are not focused on a panel
	public bool AllowMessageManagerMessages { get { return m_FocusedPanel != null && m_FocusedPanel.AllowMessageManagerMessages; } }

	public override void Start() {

		// Kept off until a header scroll is requested; it is enabled only for the duration of
		// ScrollToHeaderRoutine.
		m_StoreCenterOnChildOffset.enabled = false;

        // Collected including inactive children, so panels that start disabled still get
        // pushed/popped and are found by GetPanelController.
        m_PanelControllers = SwipeMenu.GetComponentsInChildren<MainMenuPanelController>(true);


		m_SwipeMenu.OnFocusChangeStarted += OnFocusChangeStarted;
		m_SwipeMenu.OnFocusChangeComplete += OnFocusChangeComplete;

	}


	private void OnFocusChangeStarted(UISwipeMenuPanel a) {
        m_StoreCenterOnChildOffset.ClearCenteredObject();
	}


	private void OnFocusChangeComplete(UISwipeMenuPanel a) {
		m_FocusedPanel = a.GetComponent<MainMenuPanelController>();

        // Send our PanelChanged event  if we have subscribers
        if (m_PanelChanged != null) {
            m_PanelChanged(a);
        }
    }


	private void OnPanelActiveChanged(bool a) {
		// Disable them right away as they seem to cause some overhead on the main thread.
		for (int i = 0; i < m_PanelControllers.Length; i++) {
			m_PanelControllers[i].gameObject.SetActive(a);
		}
	}


	/// <summary>
	/// Immediately displays the main menu and centers to the panel with the passed MainMenuPanelController type.
	/// </summary>
	public void ShowMenuWithPanel<T>() where T : MainMenuPanelController {

		// Show the menu
		ShowMenu();

		// Save off the panel we want to open to. It would have been nicer to directly scroll to this panel, but
		// we don't seem to have time to do it (OnPanelActiveChanged above is a better place, I think...)
		m_PanelToShow = (MainMenuPanelController) GetPanelController<T>();
	}


	public override void ShowMenu() {
		// Read before base.ShowMenu pushes this screen, so it is true only when the menu was not
		// already in the stack.
		bool isNewScreen = !IsScreenInStack(this);

		base.ShowMenu();

		// The coroutine handle is kept so HideMenu can stop a pending centering.
		m_ShowRoutine = StartCoroutine(CenterOnPanelToShow(isNewScreen));

		if (isNewScreen)
        {        	
            for (int a = 0; a < m_PanelControllers.Length; a++)
            {
        	    m_PanelControllers[a].OnParentScreenPushed();
            }
        }

		if (SingletonMonoBehaviour<XPManager>.Instance.ShowXPLevelOnLoad) {
			UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();
			// Cleared right after showing so the level-up popup appears once per request.
			SingletonMonoBehaviour<XPManager>.Instance.ShowXPLevelOnLoad = false;
		}


		// Always call this from the base class.
		// There is special handling for: TopBar/BottomBar/NuxRectangle, which are handled by the level manager
		SingletonMonoBehaviour<UI>.Instance.DefaultStatusBar.Show(true);
	}


	public override void HideMenu() {
		// Precondition: ShowMenu must have run first, otherwise m_ShowRoutine is null here.
		StopCoroutine(m_ShowRoutine);
		m_ShowRoutine = null;

		// Always call this from the base class.
		// There is special handling for: TopBar/BottomBar/NuxRectangle, which are handled by the level manager
		SingletonMonoBehaviour<UI>.Instance.DefaultStatusBar.Hide();

		base.HideMenu();


		// Checked after base.HideMenu so it reflects whether this screen actually left the stack;
		// a hide that leaves it stacked keeps the panels and m_PanelToShow.
		bool popScreen = !IsScreenInStack(this);

		if (popScreen)
		{
			// Be sure to reset the panel states to off to save draw calls	
	        for (int a = 0; a < m_PanelControllers.Length; a++)
	        {
	       		m_PanelControllers[a].OnParentScreenPopped();
	        }

	        // reset our panel to show
	        m_PanelToShow = null;
		}
	}


	IEnumerator CenterOnPanelToShow(bool a) {
		// Have to postpone local panel controller handling to after it has scrolled to the center
		// otherwise panel controllers that are kicked off by OnPanelChanged get inaccurate scroll position data
		yield return null;

		// Only forces the scroll on a fresh push; re-showing an already stacked menu leaves
		// m_PanelToShow pending.
		if (a && this.m_PanelToShow != null) {
			// do some sort of force scroll if this is the first showing of the widget
			m_SwipeMenu.CenterOnPanelNow(m_SwipeMenu.GetPanelFromName(this.m_PanelToShow.name));
			this.m_PanelToShow = null;
		}
	}


	protected override void BackButton() {
		SingletonMonoBehaviour<UI>.Instance.ExitApplicationPrompt();
	}


	/// <summary>
	/// Gets an instance of a panel with the given type, or null if the PanelController doesn't exist.
	/// </summary>
	/// <returns>The panel controller.</returns>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public T GetPanelController<T>() where T : MainMenuPanelController {
        // Find the oldschool way because FindObjectOfType<T> doesn't seem to find the object...
        for (int i = 0; i < this.m_PanelControllers.Length; i++)
        {
        	// Exact type match, so a subclass of T is not returned; the first match wins if two
        	// panels share a type.
        	if (this.m_PanelControllers[i].GetType() == typeof(T))
        	{
        		return (T) this.m_PanelControllers[i];
        	}
        }

        // panel not found
        return null;
    }

	public void ScrollToCurrencyHeader() {
		if (m_StoreCenterOnChildOffset.centeredObject == m_CurrencyHeader.gameObject) {
			// nothing to be done - we're already here
			return;
		} else if (SwipeMenu.FocusedPanel != m_StorePanel) {
			// we need to make the panel focused first, before injecting the center on child offset
			SwipeMenu.CenterOnPanel(m_StorePanel);
			ScrollToHeader(m_StorePanel, m_CurrencyHeader);
		} else {
			// we are already on the focused panel
			// hypotheses is that since the hierarchy doesn't get setActive(true) until tweened in 
			// we can inject triggers instantly in here
			ScrollToHeader(m_StorePanel, m_CurrencyHeader);
		}
	}

	public void ScrollToKudosHeader() {
		if (m_StoreCenterOnChildOffset.centeredObject == m_KudosHeader.gameObject) {
			// nothing to be done - we're already here
			return;
		} else if (SwipeMenu.FocusedPanel != m_StorePanel) {
			// we need to make the panel focused first, before injecting the center on child offset
			SwipeMenu.CenterOnPanel(m_StorePanel);
			ScrollToHeader(m_StorePanel, m_KudosHeader);
		} else {
			// we are already on the focused panel
			// hypotheses is that since the hierarchy doesn't get setActive(true) until tweened in 
			// we can inject triggers instantly in here
			ScrollToHeader(m_StorePanel, m_KudosHeader);
		}
	}

	/// <summary>
	/// Only the header is used; the panel argument is ignored.
	/// </summary>
	private void ScrollToHeader(UISwipeMenuPanel a, Transform b) {
		StartCoroutine(ScrollToHeaderRoutine(b));
	}

	IEnumerator ScrollToHeaderRoutine(Transform a) {
		m_StoreCenterOnChildOffset.enabled = true;
		// Waits a frame so the newly enabled offset component is running before CenterOn is
		// called.
		yield return new WaitForSeconds(0);

		// Two-second cap so the component gets switched off even if onFinished never fires.
		float timer = 2f;
		bool onFinishedFired = false;

		// The -270 is a fixed vertical offset used for both headers.
		m_StoreCenterOnChildOffset.CenterOn(a, 0, -270);
		// Assigned after CenterOn; a move that finishes synchronously inside CenterOn would not
		// set the flag and the loop would run the full two seconds.
		m_StoreCenterOnChildOffset.onFinished = () => {
			onFinishedFired = true;
        };

	    while (!onFinishedFired && timer > 0) {
	    	timer -= Time.deltaTime;
	    	yield return null;
	    }

		m_StoreCenterOnChildOffset.enabled = false;
	}
}
