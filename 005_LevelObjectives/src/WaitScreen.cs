/*
 * Singleton waiting screen with a title label and a set of cancel buttons. Cancelling, through the
 * button callback or through the back button while the buttons are enabled, hides the screen and
 * then raises OnCancelButtonPressed. HideMenu clears the title and re-enables the cancel buttons,
 * so the next showing starts with cancelling allowed.
 */
using UnityEngine;

public class WaitScreen : UISingletonScreen<WaitScreen>
{
	public delegate void WaitBackButtonPressedDelegate();
	/// <summary>
	/// Custom accessors wrap the private delegate so every subscribe and unsubscribe is logged.
	/// </summary>
	public event WaitBackButtonPressedDelegate OnCancelButtonPressed
	{
		add
		{
			m_OnCancelButtonPressed += value;
			MoonBug.Log ("BIND Button");
		}
		remove
		{
			m_OnCancelButtonPressed -= value;
			MoonBug.Log ("Clear Button");
		}
	}

	protected override string m_ScreenName
	{
		get
		{
			return this.name;
		}
	}
	
	[SerializeField]
	private GameObject[] m_CancelButtons;

	[SerializeField]
	private UILabel m_Title;

	private WaitBackButtonPressedDelegate m_OnCancelButtonPressed;

	private bool m_ButtonsEnabled;

	public override void Start()
	{
		base.Start();
		SetTitle (string.Empty);
	}
	
	public void SetTitle(string title)
	{
		m_Title.text = title;
	}
	
	public void SetCancelButtonsActive(bool isActive)
	{
		for (int i = 0; i < m_CancelButtons.Length; i++) {
			m_CancelButtons[i].SetActive(isActive);		
		}

		// Remembered so BackButton can ignore back presses while the cancel buttons are hidden.
		m_ButtonsEnabled = isActive;
	}
	
	[ContextMenu("Test Toggle Cancel button")]
	private void TestToggleCancelButton()
	{
		this.SetCancelButtonsActive (!m_ButtonsEnabled);
	}
	
	public void WaitCancelButtonCallback()
	{
		// The screen hides before the event is raised, so handlers find it already closed.
		this.HideMenu();
		if(m_OnCancelButtonPressed != null)
		{
			m_OnCancelButtonPressed();
		}
	}
	
	protected override void BackButton()
	{
		if (m_ButtonsEnabled) {
			WaitCancelButtonCallback();			
		}
	}
	
	public override void ShowMenu()
	{
		base.ShowMenu();
	}
	
	public override void HideMenu()
	{
		// Hides only when the screen is stacked or on top, so calling it on a hidden screen leaves
		// the title and buttons untouched.
		if (UIScreenBase.IsScreenInStack (this) || UIScreenBase.TopScreen == this) {
			base.HideMenu ();
			this.SetTitle (string.Empty);
			this.SetCancelButtonsActive (true);
		}
	}
}
