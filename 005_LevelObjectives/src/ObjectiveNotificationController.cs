/*
 * Gathers objective reveal, progress and completion events from the level objective manager and
 * turns them into at most one notification per frame for the HUD. Each event becomes a
 * NotificationData, and AddNotification merges it with any earlier entry for the same objective.
 * While notifications are enabled, LateUpdate picks one entry as m_NextDisplay and empties the
 * list, and the following Update passes that entry to the HUD's Show. m_CurrentDisplay holds what
 * the HUD is showing until the HUD's OnFinishedDisplaying event clears it. The HUD also reads and
 * writes LastObjective to decide whether its older lines shift.
 */
using System.Collections.Generic;
using System.Linq;
using BrivaRo;
using BrivaRo.DesignPatterns.ServiceLocators;
using LevelObjectives;
using UnityEngine;

public class ObjectiveNotificationController : MonoBehaviour
{
    /// <summary>
    /// One pending or shown notification. The three flags record which kinds of event were merged
    /// into it, so a single entry can be a reveal, an update and a completion at once.
    /// </summary>
    public class NotificationData
    {
        public LevelObjectiveInstance m_LevelObjectiveInstance;
        /// <summary>
        /// The objective's GetDisplayNameProgress text, captured when the event fired.
        /// </summary>
        public string m_Message;
        public bool m_Update;
        public bool m_Reveal;
        public bool m_Complete;

        public NotificationData() { }

        public NotificationData(LevelObjectiveInstance levelObjectiveInstance, string message, bool reveal, bool update, bool complete)
        {
            m_LevelObjectiveInstance = levelObjectiveInstance;
            m_Message = message;
            m_Reveal = reveal;
            m_Update = update;
            m_Complete = complete;
        }
    }

    [SerializeField]
    private bool m_ShowDebugs;
    [SerializeField]
    private ObjectiveNotificationHUD m_NotificationTemplate;
    /// <summary>
    /// Chosen by LateUpdate, then used and set to null by the next HandleNotificationDisplay.
    /// </summary>
    private NotificationData m_NextDisplay;
    /// <summary>
    /// What the HUD is showing now. It is compared by objective with the next entry to decide
    /// whether HandleUpdate runs before Show.
    /// </summary>
    private NotificationData m_CurrentDisplay;
    private LevelObjectiveMgr m_LevelObjectiveMgr;
    private LevelObjectiveInstance m_LastObjective;
    /// <summary>
    /// Serialized, so the scene sets the starting state. While this is false, events still collect
    /// in m_NotificationCollection, and one of them is picked once notifications are enabled.
    /// </summary>
    [SerializeField]
    private bool m_CanNotify;
    /// <summary>
    /// Events received since the last pick, holding at most one entry per objective instance.
    /// </summary>
    private readonly List<NotificationData> m_NotificationCollection = new List<NotificationData>();

    public LevelObjectiveInstance LastObjective { get { return m_LastObjective; } set { m_LastObjective = value; } }

    private void Awake()
    {
        // Passes this controller to the HUD template in Awake, before OnEnable subscribes to any
        // events.
        m_NotificationTemplate.Initialise(this);
    }

    private void OnEnable()
    {
        SubscribeToObjectiveDelegates();
    }

    private void OnDisable()
    {
        // Relies on OnEnable having already looked up and cached m_LevelObjectiveMgr.
        UnsubscribeFromObjectiveDelegates();
    }

    public void EnableNotifications()
    {
        m_CanNotify = true;
    }

    public void DisableNotifications()
    {
        m_CanNotify = false;
    }

    private void Update()
    {
        HandleNotificationDisplay();
    }

    private void LateUpdate()
    {
        // Running in LateUpdate lets the events raised during this frame's Updates collect and
        // merge before one is chosen.
        if (m_CanNotify && m_NotificationCollection.Count > 0)
        {
            // Priority order is the last completion, else the last reveal, else the entry at the
            // end of the list. For example, [reveal A, progress B, complete C] picks C, [reveal A,
            // progress B] picks A, and [progress A, progress B] picks B. The Clear below drops
            // every entry that was not picked.
            m_NextDisplay = m_NotificationCollection.LastOrDefault(notification => notification.m_Complete);

            if (m_NextDisplay == null)
            {
                m_NextDisplay = m_NotificationCollection.LastOrDefault(notification => notification.m_Reveal);

                if (m_NextDisplay == null)
                {
                    m_NextDisplay = m_NotificationCollection[m_NotificationCollection.Count - 1];
                }
            }

            m_NotificationCollection.Clear();
        }
    }

    private void SubscribeToObjectiveDelegates()
    {
        // The manager is fetched once through the service locator and cached, so later enables
        // reuse it.
        if (!m_LevelObjectiveMgr)
            m_LevelObjectiveMgr = ServiceLocator.Instance.GetService<LevelObjectiveMgr>();

        m_LevelObjectiveMgr.OnObjectiveRevealed += OnObjectiveRevealed;
        m_LevelObjectiveMgr.OnObjectiveProgressChanged += OnObjectiveProgress;
        m_LevelObjectiveMgr.OnObjectiveCompleted += OnObjectiveCompleted;
    }

    private void UnsubscribeFromObjectiveDelegates()
    {
        m_LevelObjectiveMgr.OnObjectiveRevealed -= OnObjectiveRevealed;
        m_LevelObjectiveMgr.OnObjectiveProgressChanged -= OnObjectiveProgress;
        m_LevelObjectiveMgr.OnObjectiveCompleted -= OnObjectiveCompleted;
    }

    private void OnObjectiveRevealed(LevelObjectiveInstance objective)
    {
        // Each handler captures the progress text at event time and sets exactly one flag;
        // AddNotification may later OR in others.
        AddNotification(new NotificationData(objective, string.Format("{0}", objective.GetDisplayNameProgress()), true, false, false));
    }

    private void OnObjectiveProgress(LevelObjectiveInstance objective, bool flag)
    {
        AddNotification(new NotificationData(objective, string.Format("{0}", objective.GetDisplayNameProgress()), false, true, false));
    }

    private void OnObjectiveCompleted(LevelObjectiveInstance objective, bool flag)
    {
        AddNotification(new NotificationData(objective, string.Format("{0}", objective.GetDisplayNameProgress()), false, false, true));
    }

    public void AddNotification(NotificationData data)
    {
        // This is a linear search by object reference. A match is replaced in place by the new
        // data with the old flags ORed into it, so the entry keeps its list position but takes the
        // newer message. For example, reveal A then progress A in one frame leave one entry for A
        // with m_Reveal and m_Update both true and the progress message. The incoming data object
        // itself is modified.
        for (int i = 0; i < m_NotificationCollection.Count; ++i)
        {
            if (m_NotificationCollection[i].m_LevelObjectiveInstance == data.m_LevelObjectiveInstance)
            {
                NotificationData notification = m_NotificationCollection[i];
                data.m_Complete |= notification.m_Complete;
                data.m_Reveal |= notification.m_Reveal;
                data.m_Update |= notification.m_Update;

                m_NotificationCollection[i] = data;

                return;
            }
        }

        m_NotificationCollection.Add(data);
    }

    private void HandleNotificationDisplay()
    {
        // Nothing new has been chosen since the last call.
        if (m_NextDisplay == null)
            return;

        // When the same objective is already on screen, HandleUpdate receives the current, older
        // data before Show replaces it.
        if (m_CurrentDisplay != null && m_CurrentDisplay.m_LevelObjectiveInstance == m_NextDisplay.m_LevelObjectiveInstance)
        {
            m_NotificationTemplate.HandleUpdate(m_CurrentDisplay);
        }

        m_CurrentDisplay = m_NextDisplay;
        m_NextDisplay = null;

        m_NotificationTemplate.Show(m_CurrentDisplay);
        // The handler is subscribed on each Show, and OnUpdateFinishedDisplaying removes it again.
        m_NotificationTemplate.OnFinishedDisplaying += OnUpdateFinishedDisplaying;
    }

    private void OnUpdateFinishedDisplaying()
    {
        // With m_CurrentDisplay cleared, the next entry for the same objective goes straight to
        // Show without HandleUpdate.
        m_CurrentDisplay = null;
        m_NotificationTemplate.OnFinishedDisplaying -= OnUpdateFinishedDisplaying;
    }

    public void ClearNotifications()
    {
        // Drops the pending list, the chosen entry and the current reference; the HUD is not told.
        m_CurrentDisplay = null;
        m_NextDisplay = null;
        m_NotificationCollection.Clear();
    }
}
