/*
 * Displays objective notifications on a column of labels: label 0 holds the newest text, and when
 * a different objective arrives the older texts move one label down. Show plays the "Show1" tween
 * group, then sets label 0's gradient and plays a sound according to whether the objective is
 * complete. Hide plays an exit tween and calls the base Hide only once the tween group reports it
 * has finished. The controller's LastObjective is the state carried from one Show to the next.
 */
using BrivaRo;
using UnityEngine;

public class ObjectiveNotificationHUD : ObjectiveNotification
{
    [SerializeField]
    private bool m_ReverseInTweenForOut;
    [SerializeField] private UILabel m_RevealEffect;
    [SerializeField] private GlobalObjectiveAudioData m_GlobalAudioData;

    /// <summary>
    /// Index 0 is the current line, and higher indices hold older lines.
    /// </summary>
    [SerializeField] private UILabel[] m_UILabel;

    [SerializeField] private Color m_StandardTopGradient = Color.white;
    [SerializeField] private Color m_StandardBottomGradient = new Color(0f, 0.5f, 1f, 1f);

    [SerializeField] private Color m_CompleteTopGradient = Color.white;
    [SerializeField] private Color m_CompleteBottomGradient = new Color(1f, 0.5f, 0f, 1f);

    /// <summary>
    /// Format strings whose {0} receives the notification message.
    /// </summary>
    [Multiline]
    [Header("Temporary Text")]
    [SerializeField]
    private string m_TextRevealedMission = "[New Mission] {0}";
    [SerializeField][Multiline]
    private string m_TextCompletedMission = "[Complete] {0}";

    private TweenGroupController m_AnimationController;

    private void Awake()
    {
        if (!m_AnimationController)
        {
            m_AnimationController = GetComponentInChildren<TweenGroupController>();
        }
    }

    private void OnDisable()
    {
        HideAndStopTweens();
    }

    protected override void BuildTemplate(ObjectiveNotificationController.NotificationData data)
    {
        base.BuildTemplate(data);

        // A completion overrides a reveal, so with both flags set the text uses the completed
        // template. With neither flag set, the message is used as it is.
        if (data.m_Reveal)
        {
            m_Text = string.Format(m_TextRevealedMission, data.m_Message);
        }
        else
        {
            m_Text = data.m_Message;
        }

        if (data.m_Complete)
        {
            m_Text = string.Format(m_TextCompletedMission, data.m_Message);
        }
    }

    internal override void Show(ObjectiveNotificationController.NotificationData data)
    {
        base.Show(data);

        // Resets the hide group and drops any finish callback set by an earlier Hide, so that
        // callback cannot fire for this notification.
        m_AnimationController.Reset("Hide");
        m_AnimationController.OnTweenGroupFinished = null;
        m_AnimationController.PlayTweenGroupForward("Show1", false);

        if (data.m_Reveal)
        {
            m_GlobalAudioData.SfxRevealed.Play();
        }

        if (data.m_Complete)
        {
            m_UILabel[0].gradientTop = m_CompleteTopGradient;
            m_UILabel[0].gradientBottom = m_CompleteBottomGradient;
            m_GlobalAudioData.SfxCompleted.Play();
        }
        else
        {
            m_UILabel[0].gradientTop = m_StandardTopGradient;
            m_UILabel[0].gradientBottom = m_StandardBottomGradient;
            // Which progress sound plays depends on the objective's CurrentProgress.
            m_GlobalAudioData.PlayObjectiveProgressSfx(data.m_LevelObjectiveInstance.CurrentProgress);
        }

        // On the first notification, when there is no LastObjective, every label except label 0 is
        // cleared and hidden.
        if (m_NotificationController.LastObjective == null)
        {
            for (int i = m_UILabel.Length - 1; i > 0; i--)
            {
                m_UILabel[i].text = string.Empty;
                m_UILabel[i].gameObject.SetActive(false);
            }
        }
        else if (data.m_LevelObjectiveInstance != m_NotificationController.LastObjective)
        {
            // For a different objective, the shift runs from the bottom up so that no text is
            // overwritten before it is copied. For example, three labels [A, B, C] become [A, A,
            // B], and label 0 then gets the new text, giving [new, A, B]. A notification for the
            // same objective as last time skips the shift and only rewrites label 0.
            for (int i = m_UILabel.Length - 1; i > 0; i--)
            {
                m_UILabel[i].gameObject.SetActive(true);
                m_UILabel[i].text = m_UILabel[i - 1].text;
            }
        }
        // Stored on the controller so the next Show can compare against it.
        m_NotificationController.LastObjective = data.m_LevelObjectiveInstance;
        
        m_UILabel[0].text = m_Text;
    }

    internal override void HandleUpdate(ObjectiveNotificationController.NotificationData data)
    {
        base.HandleUpdate(data);

        // Writes the raw message, without the reveal or complete template.
        m_UILabel[0].text = data.m_Message;
    }

    protected override void Hide()
    {
        if (m_AnimationController)
        {
            // With a tween controller, the base Hide waits for HandleOnTweenGroupFinished; without
            // one, it runs at once.
            m_AnimationController.OnTweenGroupFinished = HandleOnTweenGroupFinished;

            if (m_ReverseInTweenForOut)
                m_AnimationController.PlayTweenGroupReverse("Show1", true);
            else
                m_AnimationController.PlayTweenGroupForward("Hide", true);
        }
        else
        {
            base.Hide();
        }
    }

    public void HideAndStopTweens()
    {
        // Used by OnDisable: it clears the callback and resets both groups so the notification
        // returns to its start state at once, then hides without a tween.
        m_AnimationController.OnTweenGroupFinished = null;

        m_AnimationController.Reset("Show1");
        m_AnimationController.Reset("Hide");

        base.Hide();
    }

    private void HandleOnTweenGroupFinished(int groupIndex, string groupName)
    {
        // The callback runs once: it removes itself and resets the finished group before hiding.
        m_AnimationController.OnTweenGroupFinished = null;
        m_AnimationController.Reset(groupName);

        base.Hide();
    }
}
