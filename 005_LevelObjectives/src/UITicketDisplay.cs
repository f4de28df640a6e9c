using System;
using UnityEngine;

/// <summary>
/// Shows the ticket count, and the time left to the next timed gift as a label and a bar.
/// TicketController keeps every display that has been enabled and refreshes them.
/// </summary>
public class UITicketDisplay : MonoBehaviour
{
	[SerializeField]
	UILabel m_TicketsLabel;

	[SerializeField]
	UILabel m_TimeLabel;

	[SerializeField]
	UIProgressBar m_TimeBar;

	[SerializeField]
	[Tooltip("Played when the ticket count changes while shown.")]
	UITweener m_TicketsPulse;

	[SerializeField]
	[Tooltip("Shows the timed gift amount; it pulses when a gift is given.")]
	UILabel m_GiftLabel;

	[SerializeField]
	UITweener m_GiftPulse;

	void OnEnable()
	{
		TicketController.AddTicketDisplay(this);
		updateTicketsLabel(false);
		UpdateTicketTimeBar();
	}

	/// <summary>
	/// Writes the count as "tickets/max"; with display set the count pulses.
	/// </summary>
	public void updateTicketsLabel(bool display)
	{
		if (m_TicketsLabel != null)
		{
			m_TicketsLabel.text = string.Format("{0}/{1}", TicketController.Tickets, TicketController.MaxTickets);
		}
		if (display && m_TicketsPulse != null && gameObject.activeInHierarchy)
		{
			m_TicketsPulse.ResetToBeginning();
			m_TicketsPulse.PlayForward();
		}
	}

	/// <summary>
	/// At the cap there is nothing to wait for, so the timer is cleared instead.
	/// </summary>
	public void UpdateTicketTimeBar()
	{
		if (TicketController.Tickets >= TicketController.MaxTickets)
		{
			NullTicketTimer();
			return;
		}

		long timeLeft = Math.Max(TicketController.TimeLeft, 0L);
		if (m_TimeLabel != null)
		{
			m_TimeLabel.gameObject.SetActive(true);
			m_TimeLabel.text = TimeSpan.FromMilliseconds(timeLeft).ToReadableString();
		}
		if (m_TimeBar != null)
		{
			m_TimeBar.gameObject.SetActive(true);
			m_TimeBar.value = Mathf.Clamp01(TicketController.PercentageTime);
		}
	}

	public void NullTicketTimer()
	{
		if (m_TimeLabel != null)
		{
			m_TimeLabel.text = string.Empty;
			m_TimeLabel.gameObject.SetActive(false);
		}
		if (m_TimeBar != null)
		{
			m_TimeBar.value = 0f;
			m_TimeBar.gameObject.SetActive(false);
		}
	}

	public void PulseGiftLabel()
	{
		if (m_GiftLabel != null)
		{
			m_GiftLabel.text = "+" + TicketController.TicketsToGiftTime;
		}
		if (m_GiftPulse != null && gameObject.activeInHierarchy)
		{
			m_GiftPulse.ResetToBeginning();
			m_GiftPulse.PlayForward();
		}
	}
}
