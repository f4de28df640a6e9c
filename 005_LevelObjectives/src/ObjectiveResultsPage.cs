/*
 * An end-of-level page showing the objectives table for the current competition. The first time
 * the page becomes the top screen, it reads the results from the active LevelResultState and logs
 * them. It then builds a fresh UICompetitionTable with the completed and revealed objectives and
 * the player's leaderboard high score. On later shows the existing table is kept, or the page
 * moves on at once when the tutorial flag is set. Leaving the page depends on the table's CanExit,
 * and the table is destroyed once the page is off the screen stack.
 */
using System.Text;
using Competitions;
using FFTutorial;
using GameLeaderboards;
using LevelObjectives;
using UnityEngine;
using GameStates;
using Random = UnityEngine.Random;

public class ObjectiveResultsPage : EndFlowPage
{
    [SerializeField] private UICompetitionTable m_ObjectiveTablePrefab;
    private UICompetitionTable m_ObjectiveTable;
    [SerializeField]
    private Transform m_ObjectiveTableAnchor;
    private LevelResults m_LevelResults;

    [SerializeField]
    private GameObject m_ContinueButtonRoot;

    protected override string m_ScreenName { get { return name; } }

    public override void ShowMenu()
    {
        // Checked before base.ShowMenu runs.
        bool firstShow = TopScreen != this;

        base.ShowMenu();

        if (firstShow)
        {
            LogResults();
        }
        else
        {
            if (TutorialFlagMgr.Instance.GetFlag("EnableTutorialOpportunities"))
            {
                Next();
                return;
            }
        }

        // Completed objectives come first, then revealed ones.
        var revealList = new System.Collections.Generic.List<LevelObjectiveInstance>();

        if (m_LevelResults != null)
        {
            revealList.AddRange(m_LevelResults.CompletedObjectives);
            revealList.AddRange(m_LevelResults.RevealedObjectives);
        }

        //load the player's highscore
        long score = 0;
        // Null when no high score is found. For example, a stored 1200 gives PlayerScore 1200,
        // while a failed lookup gives null rather than the 0 left in score.
        long? playerScore = LeaderboardController.Instance.GetLeaderboardHighScore(CompetitionController.Instance.CurrentCompetition.LeaderboardId, out score) ? score : (long?)null;
        UILeaderboardController.Args uiLeaderboardControllerArgs;
        uiLeaderboardControllerArgs.Competition = m_LevelResults.PlayLevelArgs.Competition;
        uiLeaderboardControllerArgs.PlayerScore = playerScore;

        if (firstShow)
        {
            m_ObjectiveTable = Instantiate(m_ObjectiveTablePrefab);
            // Any table already under the anchor is destroyed before the new one is attached.
            Generic.DestroyChildren(m_ObjectiveTableAnchor);
            Generic.ObjectAttach(m_ObjectiveTable.transform, m_ObjectiveTableAnchor);
            m_ObjectiveTable.Initialise(
                uiLeaderboardControllerArgs,
                m_LevelResults.Score,
                m_LevelResults.Kudos,
                true,
                true,
                m_LevelResults.PlayLevelArgs.ObjectiveSetIndex,
                m_LevelResults.AllObjectives,
                revealList,
                true,
                m_ContinueButtonRoot);
        }
        UI.Instance.DefaultStatusBar.Show();
    }

    public override void HideMenu()
    {
        UI.Instance.DefaultStatusBar.Hide();
        base.HideMenu();

        bool isOnStack = IsScreenInStack(this);

        // Results and the table are released only once the page has left the stack. A page still
        // below another screen keeps them for its next ShowMenu.
        if (!isOnStack)
        {
           
            m_LevelResults = null;
            Destroy(m_ObjectiveTable.gameObject);
        }
    }

    public override void Next()
    {
        // The table can keep the player on this page.
        if (m_ObjectiveTable.CanExit())
        {
            base.Next();
        }
    }

    private void LogResults()
    {
        m_LevelResults = GameController.Instance.GetFirstActiveState<LevelResultState>().Results;

        // Completed and revealed names share the one "[Complete]" prefix, each followed by a
        // comma. For example, completed X and revealed Y log "[Complete] 'X', 'Y',".
        StringBuilder stringBuilder = new StringBuilder("[Complete]");

        for (int i = 0; i < m_LevelResults.CompletedObjectives.Count; ++i)
        {
            stringBuilder.AppendFormat(" '{0}',", m_LevelResults.CompletedObjectives[i].Definition.name);
        }

        for (int i = 0; i < m_LevelResults.RevealedObjectives.Count; ++i)
        {
            stringBuilder.AppendFormat(" '{0}',", m_LevelResults.RevealedObjectives[i].Definition.name);
        }
        Debug.Log(stringBuilder.ToString());
    }
}
