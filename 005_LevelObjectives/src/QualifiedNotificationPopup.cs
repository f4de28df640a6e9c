/*
 * Popup that, when shown, fills its label with the localised track-level name of the competition
 * that CompetitionController reports as current.
 */
using GameLeaderboards;
using UnityEngine;

public class QualifiedNotificationPopup : UISingletonScreen<QualifiedNotificationPopup>
{
    [SerializeField]
    private UILabel m_CompetitionName;

    private LeaderboardController.PendingReward m_pr;

    protected override string m_ScreenName
    {
        get { return name;  }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        // This runs after base.ShowMenu, so the name is refreshed each time the popup is shown.
        m_CompetitionName.text = LocalisationManager.Instance.GetLocalisation(
            Competitions.CompetitionController.Instance.CurrentCompetition.TrackLevel.LocalisedName);
    }

    public override void HideMenu()
    {
        base.HideMenu();
    }
}
