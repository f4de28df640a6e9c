using System;
using UnityEngine;

/// <summary>
/// Tells the player how much of a currency a purchase is short of. The store button sends the
/// player to where that currency is got, and the close and back buttons give up the purchase;
/// either way the purchase fails, unless the balance has meanwhile grown to cover it, in which case
/// the store button lets it go on.
/// </summary>
public abstract class CantAffordPopup<T> : UISingletonScreen<T> where T : UIScreen
{
	[SerializeField]
	private UILabel m_ShortfallLabel;

	[SerializeField]
	private UIButton m_StoreButton;

	[SerializeField]
	private UIButton m_CloseButton;

	private Action m_OnContinue;
	private Action m_OnCancel;
	private int m_RequiredBalance;
	private bool m_Continue;

	protected override string m_ScreenName
	{
		get
		{
			return this.name;
		}
	}

	/// <summary>
	/// User setting that holds the currency's balance.
	/// </summary>
	protected abstract string BalanceKey { get; }

	/// <summary>
	/// Scrolls the main menu's store to where the currency is got.
	/// </summary>
	protected abstract void ScrollStoreToCurrency(SwipeMainMenu mainMenu);

	public override void Awake()
	{
		base.Awake();
		m_Popup = true;

		if (m_StoreButton != null)
		{
			EventDelegate.Add(m_StoreButton.onClick, OnStorePressed);
		}
		if (m_CloseButton != null)
		{
			EventDelegate.Add(m_CloseButton.onClick, OnClosePressed);
		}
	}

	/// <summary>
	/// onContinue carries on with the purchase and onCancel fails it; exactly one of them runs.
	/// </summary>
	public void ShowCantAffordPopup(int shortfall, Action onContinue, Action onCancel)
	{
		m_OnContinue = onContinue;
		m_OnCancel = onCancel;
		m_Continue = false;
		m_RequiredBalance = GetBalance() + shortfall;

		if (m_ShortfallLabel != null)
		{
			m_ShortfallLabel.text = shortfall.ToString("#,0");
		}
		ShowMenu();
	}

	public void OnStorePressed()
	{
		if (GetBalance() >= m_RequiredBalance)
		{
			m_Continue = true;
			HideMenu();
			return;
		}

		HideMenu();

		// As ScrollToCurrencyPopup: only the main menu holds the store, so the screens above it
		// are closed first.
		SwipeMainMenu mainMenu = UISingletonScreen<SwipeMainMenu>.Instance;
		if (mainMenu != null && (UIScreenBase.IsScreenInStack(mainMenu) || UIScreenBase.TopScreen == mainMenu))
		{
			while (UIScreenBase.TopScreen != mainMenu)
			{
				UIScreenBase.TopScreen.HideMenu();
			}
			ScrollStoreToCurrency(mainMenu);
		}
	}

	public void OnClosePressed()
	{
		HideMenu();
	}

	protected override void BackButton()
	{
		OnClosePressed();
	}

	/// <summary>
	/// The purchase is settled when the popup goes, not when another screen covers it.
	/// </summary>
	public override void HideMenu()
	{
		base.HideMenu();
		if (UIScreenBase.IsScreenInStack(this))
		{
			return;
		}

		Action callback = m_Continue ? m_OnContinue : m_OnCancel;
		m_OnContinue = null;
		m_OnCancel = null;
		m_Continue = false;
		if (callback != null)
		{
			callback();
		}
	}

	private int GetBalance()
	{
		int balance = 0;
		SingletonMonoBehaviour<User>.Instance.GetSetting(BalanceKey, out balance);
		return balance;
	}
}
