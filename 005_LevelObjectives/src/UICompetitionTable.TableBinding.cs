using System.Collections.Generic;
using System.Linq;
using LevelObjectives;
using UnityEngine;

public partial class UICompetitionTable
{
    /// <summary>
    /// The method QueueFrameUpdate invokes: Update, which gives the top state its frame.
    /// </summary>
    const string kq_FrameUpdate = "Update";

    /// <summary>
    /// The tiles still playing the reward of an objective completed in this run.
    /// </summary>
    int m_RewardsPlaying;

    partial class TableState
    {
        /// <summary>
        /// Fills the header with the competition's name and description. The table holds the run's
        /// score and kudos in its leaderboard and event id slots; a null hides that figure.
        /// </summary>
        protected void SetDescription(long? score, long? kudos)
        {
            UICompetitionTableHeader header = m_Context.m_Header;
            TrackLevelData trackLevel = m_Context.m_Comp.TrackLevel;
            string competitionName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(trackLevel.LocalisedName);
            string competitionDescription = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(trackLevel.LocalisedDescription);

            header.m_CompetitionNameWidescreen.text = competitionName;
            header.m_CompetitionNameSquarescreen.text = competitionName;
            header.m_CompetitionDescriptionWidescreen.text = competitionDescription;
            header.m_CompetitionDescriptionSquarescreen.text = competitionDescription;

            header.m_CurrentScoreRoot.SetActive(score.HasValue);
            if(score.HasValue)
            {
                header.m_CurrentScore.text = UI.FormatScore(score.Value);
            }

            header.m_CurrentKudosRoot.SetActive(kudos.HasValue);
            if(kudos.HasValue)
            {
                header.m_CurrentKudos.text = UI.FormatScore(kudos.Value);
            }

            header.m_HeaderGrid.Reposition();
            header.m_ScoreGrid.Reposition();
        }

        /// <summary>
        /// Shows the objective header and binds the standard (non-bonus) objectives of
        /// m_StandardObjectives, padded with blanks, under the competition's description.
        /// </summary>
        protected void BindStandardObjectives()
        {
            List<LevelObjectiveInstance> standardObjectives = m_Context.m_StandardObjectives.Where(o => !o.Definition.IsBonusObjective).ToList();
            m_Context.m_ObjectiveHeaderTile.SetActive(true);
            m_Context.m_StandardObjectivesRoot.SetActive(standardObjectives.Count > 0);
            SetDescription(m_Context.m_LeaderboardId, m_Context.m_EventId);
            BindToTable(m_Context.m_StandardObjectivesTable, standardObjectives, m_Context.m_ObjectiveTile, true, (int)m_Context.m_MaxObjectives);
        }

        /// <summary>
        /// Replaces the table's tiles with one tile per objective. Objectives completed or revealed
        /// in this run are shown as such, and a completed one plays its reward, which is given when
        /// the tile has played. With fillWithBlanks set, blank tiles pad the table up to maxTiles.
        /// </summary>
        protected void BindToTable(UIGrid table, IList<LevelObjectiveInstance> objectives, ObjectiveTileDemo tilePrefab, bool fillWithBlanks, int maxTiles = 0)
        {
            Generic.DestroyChildren(table.transform);

            for(int i = 0; i < objectives.Count; i++)
            {
                LevelObjectiveInstance objective = objectives[i];
                bool inThisRun = m_Context.m_BonusObjectives != null && m_Context.m_BonusObjectives.Contains(objective);

                ObjectiveTileDemo tile = Object.Instantiate(tilePrefab);
                Generic.ObjectAttach(tile.transform, table.transform);
                tile.gameObject.SetActive(true);
                tile.Initialise(objective, true, inThisRun, inThisRun && objective.IsComplete);
                if(tile.Completed)
                {
                    m_Context.m_RewardsPlaying++;
                    tile.Animate(CollectRewards);
                }
            }

            if(fillWithBlanks)
            {
                for(int i = objectives.Count; i < maxTiles; i++)
                {
                    GameObject blank = Object.Instantiate(m_Context.m_BlankObjectiveTile);
                    Generic.ObjectAttach(blank.transform, table.transform);
                    blank.SetActive(true);
                }
            }

            table.Reposition();
        }

        void CollectRewards(ObjectiveTileDemo tile)
        {
            for(int i = 0; i < tile.Objective.RewardList.Length; i++)
            {
                tile.Objective.RewardList[i].CollectReward();
            }
            m_Context.m_RewardsPlaying--;
        }
    }
}
