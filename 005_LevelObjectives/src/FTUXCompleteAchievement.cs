/*
 * Counts completion of the first-time flow as achievement progress while the achievement is
 * active. Whenever a FrontEndState is pushed and GameController reports the flow complete,
 * progress rises by one.
 */
using FFAchievements;
using GameStates;
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/FTUX Completed")]
public class FTUXCompleteAchievement : FFAchievementData {

    protected override void OnActivated()
    {
        // Paired with the removal in OnDeactivated so the handler stops when the achievement is
        // inactive.
        GameController.Instance.OnGameStateWasPushed += GameController_OnGameStateWasPushed;
    }

    public override void OnDeactivated()
    {
        GameController.Instance.OnGameStateWasPushed -= GameController_OnGameStateWasPushed;
    }

    void GameController_OnGameStateWasPushed(FFStates.State state)
    {
        if (state is FrontEndState)
        {
            UpdateProgress();
        }
    }

    void UpdateProgress()
    {
        // This adds one on every front-end push after completion, not only on the first.
        if (GameController.Instance.IsFTUXComplete())
        {
            IncrementProgress(1);
        }
    }
}
