/*
 * Shows the name of the focused swipe-menu panel in a nav bar and toggles two loadout badges.
 * Start subscribes to the swipe menu's focus events and checks the badge counts once a second.
 * OnEnable snaps the bar's tweens to the "hide" end state. When focus moves to a new panel, the
 * bar sets the localised panel name and plays the "show" group forward. The last panel seen is
 * kept so that repeated focus events for it do nothing.
 */
using UnityEngine;

public class MainMenuNavBar : SingletonMonoBehaviour<MainMenuNavBar>
{
	[SerializeField] private UISwipeMenu m_SwipeMenu;
	[SerializeField] private UILabel m_PanelName;
	[SerializeField] private TweenGroupController m_TweenController;

	[Header("Misc")]
	[SerializeField] private UISimpleBadge m_LoadoutBadgeGrind;
	[Header("Misc")]
	[SerializeField] private UISimpleBadge m_LoadoutBadgeAir;

	/// <summary>
	/// Holds the last panel passed to OnSwipeMenuFocusStarted and is compared by reference, so a
	/// repeated focus start on the same panel neither resets the label nor replays the show tween.
	/// </summary>
	UISwipeMenuPanel m_ActivePanel;

	#region Public Properties

	public int LoadoutBadgeAirCount { get { return m_LoadoutBadgeAir.Count; } set { m_LoadoutBadgeAir.Count = value; } }
	public int LoadoutBadgeGrindCount { get { return m_LoadoutBadgeGrind.Count; } set { m_LoadoutBadgeGrind.Count = value; } }
	#endregion


	void Start()
	{
		m_SwipeMenu.OnFocusChangeStarted += new UISwipeMenu.SwipeMenuFocusChangeDelegate(OnSwipeMenuFocusStarted);
		m_SwipeMenu.OnFocusChangeComplete += new UISwipeMenu.SwipeMenuFocusChangeDelegate(OnSwipeMenuFocusComplete);

		// Runs with no initial delay and then every second. Badge visibility follows the counts
		// set through the properties above, e.g. setting LoadoutBadgeAirCount to 0 hides that
		// badge at the next tick.
		InvokeRepeating("UpdateNotifications", 0.0f, 1.0f);
	}

	void OnEnable()
	{
		// Navbar start hiddenj
		m_TweenController.Reset();
		m_TweenController.SetToEnd("hide");
	}

	private void OnSwipeMenuFocusComplete(UISwipeMenuPanel a_oldPanel)
	{
	}

	private void OnSwipeMenuFocusStarted(UISwipeMenuPanel a_newPanel)
	{
		// If the panel is the same as the old panel
		if (m_ActivePanel == a_newPanel)
			return;
		
		m_ActivePanel = a_newPanel;
		// The panel must carry a MainMenuPanelController, whose display-name id is looked up for
		// the label.
		MainMenuPanelController panelController = a_newPanel.GetComponent<MainMenuPanelController>();
		
		// Set the name
		m_PanelName.text = LocalisationManager.Instance.GetLocalisation(panelController.PanelDisplayNameId);
		
		// Tween the name in
		m_TweenController.PlayTweenGroupForward("show", false);
	}

	public void OpenSettings()
	{
		SettingsScreen.Instance.ShowMenu();
	}

	void UpdateNotifications()
	{
		m_LoadoutBadgeAir.gameObject.SetActive(m_LoadoutBadgeAir.Count > 0);
		m_LoadoutBadgeGrind.gameObject.SetActive(m_LoadoutBadgeGrind.Count > 0);
	}
}
