/*
 * Shows a notification message and hides it after m_DisplayTime seconds of unscaled time. Show
 * activates the object, stores the data and starts the timer; HandleUpdate swaps only the text and
 * restarts the timer. When time runs out, Hide deactivates the object, raises OnFinishedDisplaying
 * and clears the controller's LastObjective, so Initialise must have supplied a controller first.
 */
using UnityEngine;

public class ObjectiveNotification : MonoBehaviour
{
	public delegate void OnFinishedDisplayingEvent();
	public event OnFinishedDisplayingEvent OnFinishedDisplaying;

	protected 					ObjectiveNotificationController	m_NotificationController;
	private 					ObjectiveNotificationController.NotificationData m_Data;

	[SerializeField]
	private bool m_HideWhenFinishedDisplaying = true;

	[SerializeField]
	private float m_DisplayTime = 2f;

	protected string m_Text = string.Empty;

	public float displayTimer;
	private bool m_InUse = false;

	public ObjectiveNotificationController.NotificationData Data
	{
		get { return m_Data; }
	}
	
	public virtual void Initialise(ObjectiveNotificationController controller)
	{
		m_NotificationController = controller;
	}
	
    protected virtual void BuildTemplate(ObjectiveNotificationController.NotificationData notificationData)
	{
		m_Data = notificationData;
		m_Text = notificationData.m_Message;
	}
	
    internal virtual void Show(ObjectiveNotificationController.NotificationData notificationData)
	{
		gameObject.SetActive(true);

		BuildTemplate(notificationData);

		Trigger();
	}

	internal virtual void HandleUpdate(ObjectiveNotificationController.NotificationData notificationData)
	{
		m_Text = notificationData.m_Message;

		Trigger();
	}

	protected virtual void Hide()
	{
		gameObject.SetActive(false);

		if (OnFinishedDisplaying != null)
		{
			OnFinishedDisplaying();
		}

		m_NotificationController.LastObjective = null;
	}

	private void Trigger()
	{
		m_InUse = true;
		displayTimer = 0;
	}

	private void Update()
	{
		if (m_InUse)
		{
			// Unscaled time keeps the countdown running when Time.timeScale is zero or slowed.
			displayTimer += Time.unscaledDeltaTime;

			if(displayTimer >= m_DisplayTime)
			{
				Hide();
				m_InUse = false;
			}
		}
	}
}
