/*
 * Fills in a competition marker once, when Initialise is given a competition. What it shows
 * depends on the time status chosen for this marker in the inspector, so the same component serves
 * pregame, launched and started markers. Started markers show the trophy card and best score from
 * the leaderboard meta, while launched and pregame markers show a countdown.
 */
using Competitions;
using GameLeaderboards;
using System;
using UnityEngine;

public class UICompetitionMarker : MonoBehaviour
{
    [SerializeField]
    private string m_SelectedAnimationString = "AnimationEventSelected";

    [SerializeField]
    CompetitionTimeStatus m_CompetitionTimeStatus;

    [SerializeField]
    Animator m_Animator;

    [SerializeField]
    UILabel m_TimeLabel;

    [SerializeField]
    UILabel m_ScoreLabel;

    [SerializeField]
    UILabel m_CompetitionName;

    [SerializeField]
    UISprite m_Trophy;

    CompetitionInstance m_Comp;

    public void Initialise(CompetitionInstance comp)
    {
        m_Comp = comp;

        // None and Ended set nothing; each other case fills only its own labels.
        switch(m_CompetitionTimeStatus)
        {
            case CompetitionTimeStatus.None:
                break;

            case CompetitionTimeStatus.Started:
                var leaderboardController = SingletonMonoBehaviour<LeaderboardController>.Instance;
                var leaderboardMeta = leaderboardController.GetLeaderboardMeta(m_Comp.LeaderboardId);
                // leaderboardMeta is null when this leaderboard has no stored entry yet.
                if(leaderboardMeta != null && leaderboardMeta.HasReceivedTrophyRank)
                {
                    // Old trophy cards are removed only when a new one is about to be attached.
                    Generic.DestroyChildren(m_Trophy.gameObject);

                    string trophyName = SingletonMonoBehaviour<CardManager>.Instance.GetTrophyCardNameByRank(leaderboardMeta.TrophyRank);
                    CardDefinition definition = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(trophyName);

                    if(definition != null)
                    {
                        CardTemplate template = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(definition, true);
                        Generic.ObjectAttach(template.transform, m_Trophy.gameObject.transform);
                    }
                    else
                    {
                        Debug.LogError("Unable to find card: " + trophyName);
                    }
                }

                if(leaderboardMeta != null)
                {
                    SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Trophy, leaderboardMeta.ToString());
                }

                // A missing meta or a high score of 0 hides the score label. The "#,0" format
                // groups thousands, so 1234567 shows as 1,234,567 where the culture's separator is
                // a comma.
                if(leaderboardMeta == null || leaderboardMeta.HighScore == 0)
                {
                    m_ScoreLabel.gameObject.SetActive(false);
                }
                else
                {
                    m_ScoreLabel.text = leaderboardMeta.HighScore.ToString("#,0");
                }
                
                m_CompetitionName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_Comp.TrackLevel.LocalisedName);
                break;

            case CompetitionTimeStatus.Launched:
                // Time left until the competition ends, as reported by the competition itself.
                m_TimeLabel.text = m_Comp.GetTimeRemaining().ToSignificantValues();
                break;

            case CompetitionTimeStatus.Ended:
                break;

            case CompetitionTimeStatus.Pregame:
                // Time until the start: a start two hours from now gives a span of two hours, and
                // the span turns negative once the start has passed.
                m_TimeLabel.text = m_Comp.StartTimeUTC.Subtract(DateTime.UtcNow).ToSignificantValues();
                break;
        }
    }

    public void OnSelected()
    {
        // Fires the animator trigger named by the serialized string, which defaults to
        // AnimationEventSelected.
        m_Animator.SetTrigger(m_SelectedAnimationString);
    }

    /// <summary>
    /// Picked per marker in the inspector; it selects which branch of Initialise runs.
    /// </summary>
    enum CompetitionTimeStatus
    {
        None,
        Started,
        Launched,
        Ended,
        Pregame
    }
}
