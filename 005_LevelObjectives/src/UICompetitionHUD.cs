/*
 * Shows a heads-up panel for one competition. Initialise stores the competition and builds the
 * competing layout's score block once, from the leaderboard meta and the trophy card for its rank.
 * After that, Update refreshes the name, the timer and the layout that matches the competition's
 * state on every frame, but only while a competition is set and its objectives are active. Both
 * paths read shared singletons (leaderboard, card, localisation and player stats) rather than
 * keeping their own copies.
 */
using Competitions;
using BrivaRo.DesignPatterns.ServiceLocators;
using GameLeaderboards;
using LevelObjectives;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class UICompetitionHud : MonoBehaviour
{
    [SerializeField]
    UILabel m_CompetitionName;

    [SerializeField]
    GameObject m_TimeLeftRoot;

    [SerializeField]
    UILabel m_TimeLeftLabel;

    [SerializeField]
    UISprite m_TimeLeftProgressBar;

    [SerializeField]
    QualifyingLayout m_QualifyingLayout;

    [SerializeField]
    CompetingLayout m_CompetingLayout;

    /// <summary>
    /// Null until Initialise runs. Update does nothing while it is null, so the panel keeps
    /// whatever its labels already held.
    /// </summary>
    CompetitionInstance m_Competition = null;

    public void Initialise(CompetitionInstance competition)
    {
        m_Competition = competition;
        // The score block is built only here, so a later change to the leaderboard meta shows up
        // only after Initialise is called again.
        UpdateRewardState();
    }

    void UpdateRewardState()
    {
        // Clears any trophy card left by an earlier call first, so calling Initialise twice does
        // not leave two cards under the placeholder.
        Generic.DestroyChildren(m_CompetingLayout.ScoreTrophyPlaceholder);

        var leaderboardController = SingletonMonoBehaviour<LeaderboardController>.Instance;
        var leaderboardMeta = leaderboardController.GetLeaderboardMeta(m_Competition.LeaderboardId);

        // The score block shows only when meta exists, a score was sent and a trophy rank has
        // been received. In every other case it is hidden, so no stale score stays on screen.
        if(leaderboardMeta != null &&
           leaderboardMeta.RewardState != eRewardState.ScoreSubmissionPending &&
           leaderboardMeta.HasReceivedTrophyRank)
        {
            m_CompetingLayout.ScoreRoot.SetActive(true);
            m_CompetingLayout.ScoreLabel.text = UI.FormatScore(leaderboardMeta.HighScore);

            // The rank is turned into a card name, and that name into a definition. If no card
            // matches, the error is logged, the score stays visible and the rank label keeps its
            // previous text.
            string trophyName = SingletonMonoBehaviour<CardManager>.Instance.GetTrophyCardNameByRank(leaderboardMeta.TrophyRank);
            CardDefinition definition = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(trophyName);
        
            if(definition != null)
            {
                CardTemplate template = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(definition, true);
                Generic.ObjectAttach(template.transform, m_CompetingLayout.ScoreTrophyPlaceholder);

                m_CompetingLayout.ScoreRankLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(definition.CardText);
            }
            else
            {
                Debug.LogError("Unable to find card: " + trophyName);
            }
        }
        else
        {
            m_CompetingLayout.ScoreRoot.SetActive(false);
        }
    }

    void Update()
    {
        if(m_Competition != null && m_Competition.AreObjectivesActive)
        {
            m_CompetitionName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_Competition.TrackLevel.LocalisedName);
            // Infinite competitions hide the whole timer block. The label and bar below are still
            // written, just not shown.
            m_TimeLeftRoot.SetActive(!m_Competition.IsInfiniteCompetition);

            var levelObjectiveMgr = ServiceLocator.Instance.GetService<LevelObjectiveMgr>();

            // At most one layout is active: the one matching the state, or neither for any other
            // state.
            m_QualifyingLayout.Root.SetActive(m_Competition.State == CompetitionState.Qualifying);
            m_CompetingLayout.Root.SetActive(m_Competition.State == CompetitionState.Competing);

            m_TimeLeftLabel.text = m_Competition.GetTimeRemaining().ToSignificantValues();
            // The bar shows the fraction of the full run still to go: with 30 minutes left of a
            // 120-minute competition it is filled to 0.25.
            m_TimeLeftProgressBar.fillAmount = (float)(m_Competition.GetTimeRemaining().TotalSeconds / (m_Competition.EndTimeUTC - m_Competition.StartTimeUTC).TotalSeconds);

            switch(m_Competition.State)
            {
                case CompetitionState.Qualifying:
                    
                    if(m_Competition.AreObjectivesActive)
                    {
                        int numCompleted = m_Competition.GetCompletedObjectives(false);
                        int numTotal = m_Competition.GetTotalObjectives(false);

                        // With 2 of 5 objectives done, the bar gets 5 segments and progress
                        // segment 2. Both values are set on every frame, so a change in either
                        // count shows on the next frame.
                        m_QualifyingLayout.ProgressBar.TotalSegments = numTotal;
                        m_QualifyingLayout.ProgressBar.SetProgressSegment(numCompleted);

                        m_QualifyingLayout.ObjectivesTotal.text = string.Format(Localisation.Stats.OBJECTIVE_TOTAL, numTotal);
                        m_QualifyingLayout.ObjectivesComplete.text = numCompleted.ToString();
                    }

                    m_QualifyingLayout.PlayerName.text = SingletonMonoBehaviour<PlayerStats>.Instance.PlayerName;

                    break;

                case CompetitionState.Competing:
                    m_CompetingLayout.PlayerName.text = SingletonMonoBehaviour<PlayerStats>.Instance.PlayerName;
                    break;
            }
        }
    }

    /// <summary>
    /// Groups the qualifying layout's widgets so they can be assigned in the inspector as one
    /// serialized block.
    /// </summary>
    [Serializable]
    sealed class QualifyingLayout
    {
        public GameObject Root;

        public UILabel ObjectivesComplete;
        public UILabel ObjectivesTotal;

        public UILabel PlayerName;

        public UIRadialProgressBar ProgressBar;
    }

    /// <summary>
    /// Widgets of the competing layout. The score fields under the header are the ones
    /// UpdateRewardState fills or hides.
    /// </summary>
    [Serializable]
    sealed class CompetingLayout
    {
        public GameObject Root;

        public UILabel PlayerName;

        [Header("Competition Score")]
        public GameObject ScoreRoot;
        public Transform ScoreTrophyPlaceholder;
        public UILabel ScoreRankLabel;
        public UILabel ScoreLabel;
    }
}
