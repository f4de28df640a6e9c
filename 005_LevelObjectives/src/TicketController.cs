/*
 * Keeps the player's ticket count as an ObscuredInt stored through User settings and capped at the
 * configured maximum, and refills it by time and by rewarded adverts. Most static members check
 * for the singleton instance and return a default or do nothing without it. Setting Tickets saves
 * the count and refreshes every registered display. UpdateTimer compares the stored recharge
 * timestamp with the current time, granting TicketsToGiftTime and restarting the timer once that
 * time has passed. Card inventory changes and configuration updates reload the count from
 * settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using BrivaRo.Adverts;
using BrivaRo.PickupManager;
using SelnoRelClient;

/// <summary>
/// Videos and tickets
/// </summary>
public class TicketController : SingletonMonoBehaviour<TicketController>
{
	/// <summary>
	/// Registered displays; entries may become destroyed Unity objects, which every loop skips
	/// through the implicit bool check.
	/// </summary>
	private List<UITicketDisplay> m_TicketDisplays = new List<UITicketDisplay>();

	/// <summary>
	/// Recharge timestamp in the same millisecond units as SelnoRelTime.Convert, filled by the
	/// GetSetting out calls.
	/// </summary>
	private long m_TicketRecharge;

	public bool m_DebugShowTimeLeft;
	public float m_TimeLeft;
	[SerializeField]
	private bool m_DebugResetTimeStampOnStart;
	[SerializeField]
	private TicketControllerData m_TicketControllerData;

	private ObscuredInt m_Tickets;
	public static int Tickets
	{
		get
		{
			if (TicketController.Instance)
			{
				return (int)TicketController.Instance.m_Tickets;
			}
			else
			{
				Debug.LogError("TicketManager is not set up!");
				return 0;
			}
		}
		set
		{
			if (TicketController.Instance)
			{
				// A value equal to the current count does nothing; other values are clamped to
				// 0..MaxTickets, then saved and shown.
				if (value != (int)TicketController.Instance.m_Tickets)
				{
					if (value > TicketController.MaxTickets)
					{
						value = TicketController.MaxTickets;
					}

					if (value < 0)
					{
						value = 0;
					}

					// Clamping can land back on the current count, e.g. 7 requested at a max of 5
					// while holding 5, which gives false.
					bool display = ((int)TicketController.Instance.m_Tickets != value);

					TicketController.Instance.m_Tickets = (ObscuredInt)value;
					TicketController.Instance.SaveTickets();

					TicketController.Instance.UpdateDisplays(display);
				}
			}
		}
	}

	public static int MaxTickets
	{
		get
		{
			if (TicketController.Instance)
			{
				return SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MaxTickets();
			}
			return 0;
		}
	}

	[CardStore]
	[SerializeField]
	private int m_TicketStoreItemID;

	public static long TimeLeft
	{
		get
		{
			if (TicketController.Instance)
			{
				// A missing setting is first created by ResetTimer and then read again.
				if (User.Instance.GetSetting(DesignerConstants.kSettingTicketRechargeTime, out TicketController.Instance.m_TicketRecharge) == false)
				{
					TicketController.Instance.ResetTimer();
					// set up PlayerPref for first time
					User.Instance.GetSetting(DesignerConstants.kSettingTicketRechargeTime, out TicketController.Instance.m_TicketRecharge);
				}
				// Milliseconds until the next gift; negative once the timestamp has passed.
				return (TicketController.Instance.m_TicketRecharge - SelnoRelTime.Convert(SelnoRelTime.UtcNow));
			}
			return 0;
		}
	}

	public static int TicketsToGiftAd
	{
		get
		{
			if (TicketController.Instance)
			{
				return SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.TicketsToGiftAd();
			}
			return 0;
		}
	}

	public static int TicketsToGiftTime
	{
		get
		{
			if (TicketController.Instance)
			{
				return SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.TicketsToGiftTime();
			}
			return 0;
		}
	}

	public static float PercentageTime
	{
		get
		{
			if(TicketController.Instance)
			{
				// With 30 minutes per gift and 900,000 ms left: 900 / 1800 = 0.5, so the result is
				// 0.5; a passed timestamp gives a value above 1.
				return 1.0f - ((float)System.TimeSpan.FromMilliseconds(TicketController.TimeLeft).TotalSeconds / (SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MinutesToGift() * 60.0f));
			}
			return 0.0f;
		}
	}

	private void Start()
	{
		// ResetTimer runs before LoadTickets, restarting the recharge countdown from now.
		if(m_DebugResetTimeStampOnStart ) {
			ResetTimer();
		}
		LoadTickets();
		UpdateDisplays();
		SingletonMonoBehaviour<CardManager>.Instance.OnCardInventoryChanged += OnCardInventoryChanged;
		SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.OnValuesUpdated += ReloadTickets;
	}

	void OnDisable()
	{
		SingletonMonoBehaviour<CardManager>.Instance.OnCardInventoryChanged -= OnCardInventoryChanged;
	}	

	public static void UpdateTimer()
	{
		if (TicketController.Instance)
		{
			if (User.Instance.GetSetting(DesignerConstants.kSettingTicketRechargeTime, out TicketController.Instance.m_TicketRecharge))
			{
				// While the count is full, the timestamp is pushed forward on every call, so the
				// countdown only runs once a ticket is missing.
				if (TicketController.Tickets == TicketController.MaxTickets)
				{
					TicketController.Instance.ResetTimer();
					TicketController.Instance.NullDisplayTimes();

					TicketController.Instance.UpdateDisplays();
				}
				else if (SelnoRelTime.Convert(SelnoRelTime.UtcNow) >= TicketController.Instance.m_TicketRecharge)
				{
					// The gift goes through the Tickets setter, so it is clamped at MaxTickets.
					TicketController.Instance.UpdateDisplays(SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.TicketsToGiftTime()); // Auto gift
					TicketController.Instance.ResetTimer();
					TicketController.Instance.DisplayGifting();
				}
				else
				{
					TicketController.Instance.UpdateDisplays();
				}
			}

			if (TicketController.Instance.m_DebugShowTimeLeft)
			{
				TicketController.Instance.m_TimeLeft = TicketController.TimeLeft;
			}
		}
	}

	public static bool IsAdAvailable()
	{
		return SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.TicketReward);
	}

	public static bool TryWatchAdForTickets()
	{
		// A full count returns false without checking for or showing an advert.
		if (TicketController.Tickets == TicketController.MaxTickets)
		{
			return false;
		}

		if (SingletonMonoBehaviour<MiderelAdverts>.Instance.IsAdSectorAvailable(MiderelAdverts.AdSector.TicketReward))
		{
			// Tickets are only granted when the advert reports Finished.
			SingletonMonoBehaviour<MiderelAdverts>.Instance.DisplayAdvert(MiderelAdverts.AdSector.TicketReward, new Action<AdvertDisplayResult>(TicketController.Instance.UpdateDisplays));
			return true;
		}
		return false;
	}

	private void UpdateDisplays(BrivaRo.Adverts.AdvertDisplayResult adResult)
	{
		// Other results grant nothing.
		if(adResult == BrivaRo.Adverts.AdvertDisplayResult.Finished) {
			UpdateDisplays(SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.TicketsToGiftAd());
		}
	}

	private void UpdateDisplays(int ticketsToGive)
	{
		// The setter clamps, saves and refreshes labels; the time bars are refreshed afterwards.
		Tickets += ticketsToGive;
		for(int i = 0; i < m_TicketDisplays.Count; i++)
		{
			if(m_TicketDisplays[i]) {
				m_TicketDisplays[i].UpdateTicketTimeBar();
			}
		}
	}

	public static void AddTicketDisplay(UITicketDisplay display)
	{
		if (TicketController.Instance)
		{
			TicketController.Instance.AddTicketDisplay_Internal(display);
		}
	}

	private void AddTicketDisplay_Internal(UITicketDisplay display)
	{
		if (m_TicketDisplays == null)
		{
			m_TicketDisplays = new List<UITicketDisplay>();
		}

		if (m_TicketDisplays.Contains(display) == false)
		{
			m_TicketDisplays.Add(display);
		}
	}

	private void UpdateDisplays (bool display)
	{
		for(int i = 0; i < m_TicketDisplays.Count; i++)
		{
			if(m_TicketDisplays[i]) {
				m_TicketDisplays[i].updateTicketsLabel(display);
			}
		}
	}

	private void OnCardInventoryChanged(CardDefinition cardDef, int countDelta)
	{
		// The card and delta are ignored; the count is reloaded from settings with display set to
		// false.
		Reload(false);
	}

	public static void Reload(bool display = true)
	{
		if (TicketController.Instance)
		{
			TicketController.Instance.LoadTickets();
			TicketController.Instance.UpdateDisplays(display);
		}
	}

	private void UpdateDisplays()
	{
		for(int i = 0; i < m_TicketDisplays.Count; i++)
		{
			if(m_TicketDisplays[i]) {
				m_TicketDisplays[i].UpdateTicketTimeBar();
			}
		}
	}

	private void NullDisplayTimes()
	{
		for (int i = 0; i < m_TicketDisplays.Count; i++)
		{
			if(m_TicketDisplays[i]) {
				m_TicketDisplays[i].NullTicketTimer();
			}
		}
	}

	private void DisplayGifting()
	{
		for(int i = 0; i < m_TicketDisplays.Count; i++)
		{
			if(m_TicketDisplays[i]) {
				m_TicketDisplays[i].PulseGiftLabel();
			}
		}
	}

	private void ResetTimer()
	{
		// With 30 minutes per gift the timestamp becomes now + 1,800,000 − 60,000 ms, so the next
		// gift is 29 minutes away.
		User.Instance.SetSetting(DesignerConstants.kSettingTicketRechargeTime, 
			SelnoRelTime.Convert(SelnoRelTime.UtcNow) + (SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MinutesToGift() * 60 * 1000) - 60000);
	}

	private void LoadTickets()
	{
		int currentTickets;
		// With no saved total, the player starts at the configured maximum, which is saved at
		// once.
		if (User.Instance.GetSetting(DesignerConstants.kSettingTicketTotal, out currentTickets) == false)
		{
			m_Tickets = (ObscuredInt)SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MaxTickets();
			SaveTickets();
		}
		else
		{
			// A saved total above a lowered maximum is cut down to it.
			m_Tickets = (ObscuredInt)Mathf.Min(currentTickets, SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.MaxTickets());
		}
	}

	private void SaveTickets()
	{
		// Tickets reads back this instance's m_Tickets.
		User.Instance.SetSetting(DesignerConstants.kSettingTicketTotal, Tickets);
	}

	private static void ReloadTickets()
	{
		Reload(false);
	}
}
