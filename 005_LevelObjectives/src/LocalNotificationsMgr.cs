/*
 * Schedules local notifications when the app pauses or quits, and resets its count when the app
 * resumes. Start forces disableNotifications to true, so every call to
 * ScheduleCracklingNotifications ends at its early warning. The DateTime overload turns a date
 * into day, hour and minute parts, rounding up to the next minute. The other overload converts
 * those parts into an offset from now, skips past times and reserves an id, with a cap of 20.
 */
using System;
using UnityEngine;

/// <summary>
/// Notifications manager.
/// </summary>
public class LocalNotificationsMgr : SingletonMonoBehaviour<LocalNotificationsMgr>
{
	[Tooltip("Disables notifications and ensures previous notifications are cleared on boot.")]
	public bool disableNotifications;

	[Tooltip("When enabled, the app will create an extra local push notification on minimise that will fire in one minute for testing")]
	public bool debugNotification;

	[UILocalisation]
	[SerializeField]
	private string[] freeGiftText;

	private int mCurrentNotificationCount = 0;

	protected void Start()
	{
		// Notifications are always disabled.
		disableNotifications = true;

		ClearCounter();

		SingletonMonoBehaviour<GameController>.Instance.PauseCallback += OnPauseCallback;

		MoonBug.AddToggle(-1, "Debug Push Notification", debugNotification, SetDebugNotificationToggle);
	}

	public void OnApplicationQuit()
	{
		// On quit, scheduling happens only if nothing has been scheduled since the count was last
		// reset.
		if (!AreNotificationsAlreadyScheduled())
		{
			ScheduleCracklingNotifications();
		}
	}

	private void OnPauseCallback(bool isPaused)
	{
		if (isPaused)
		{
			ScheduleCracklingNotifications();
		}
		else
		{
			// The count is reset on resume, so the next pause can schedule again.
			ClearCounter();
		}
	}

	/// <summary>
	/// Determines if notifications have already been scheduled this session
	/// </summary>
	/// <returns><c>true</c> if notifications have been scheduled this session already <c>false</c> otherwise.</returns>
	bool AreNotificationsAlreadyScheduled()
	{
		return mCurrentNotificationCount > 0;
	}

	int AddNotification()
	{
		if (mCurrentNotificationCount < 20)
		{
			// Post-increment returns the old count, so ids run from 0 to 19, and the 21st call
			// throws.
			return mCurrentNotificationCount++;
		}
		else
		{
			throw new Exception("You cannot add more than 20 notifications in total, this is applicable per platform.");
		}
	}

	void ClearCounter()
	{
		Debug.Log("Resetting notification count");
		mCurrentNotificationCount = 0;
	}

	[ContextMenu("Create notifications")]
	void SetDebugNotificationToggle()
	{
		ClearCounter();
		ScheduleCracklingNotifications();
	}

	void ScheduleCracklingNotifications()
	{
		if (disableNotifications)
		{
			Debug.LogWarning("[LocalNotifications] Notifications are disabled");
			return;
		}

		Debug.Log("[LocalNotifications] Scheduling...");

		DateTime todayDate = DateTime.Now;

		// Debug notification, in one minute
		if (debugNotification)
		{
			// The minute value may go past 59; TimeSpan normalises it later. At 14:30:50 the
			// seconds exceed 45, so this passes 14 hours and 32 minutes.
			ScheduleSingleNotification("Rip and Ride! - One", 0, DateTime.Now.Hour, DateTime.Now.Minute + 1 + ((DateTime.Now.Second <= 45) ? 0 : 1));
		}
	}

	void ScheduleSingleNotification(string message, DateTime date)
	{
		var ts = date.ToLocalTime() - DateTime.Now;

		// Round to next minute if seconds is > 0
		if (ts.Seconds > 0)
		{
			// For example, 1 day 2:03:20 becomes 1 day 2:04:00, so days is 1.
			ts = ts.Add(new TimeSpan(0, 0, 60 - ts.Seconds));
		}

		int days = (int)ts.TotalDays;

		ScheduleSingleNotification(message, days, date.ToLocalTime().Hour, date.ToLocalTime().Minute);
	}

	void ScheduleSingleNotification(string message, int days, int hours, int minutes)
	{
		// Only today's time of day is used, so days, hours and minutes are treated as an offset
		// from midnight today.
		var now = new TimeSpan(0, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
		var soon = new TimeSpan(days, hours, minutes, 0);
		var st = soon.Subtract(now);

		// For example, days 0, hour 14 and minute 32 at 14:30:50 gives 1 minute 10 seconds, which
		// is kept. A target earlier in the day is negative and is skipped before any id is used.
		if (st.TotalMilliseconds < 0)
		{
			Debug.Log("skipping notification at " + days + " : " + hours + " : " + minutes + " - was in the past: " + message);
			return;
		}

		var futureDate = DateTime.Now + st;

		// Reserve an id for the notification
		int newId = AddNotification();
		Debug.Log(string.Format("Scheduling notification with id: {0} at {1}:{2}:{3} on {4} with message: {5}", newId, days, hours, minutes, futureDate, message));

		string title = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.GameName);
	}

	private void SetDebugNotificationToggle(bool value)
	{
		debugNotification = value;
	}
}
