/*
 * Achievement that counts each trophy collection at or above a rank threshold, listening to
 * LeaderboardController only while active.
 */
using UnityEngine;
using FFAchievements;
using GameLeaderboards;

[CreateAssetMenu (menuName="Achievements/Collect Trophies")]
public class CollectTrophiesAchievement : FFAchievementData {
    [SerializeField, Tooltip("1= GOLD, 10= Rank 10")]
    private int m_MinTrophyRank = 1;

    protected override void OnActivated()
    {
        LeaderboardController.Instance.OnTrophyCollection += OnTrophyCollection;
    }

    public override void OnDeactivated()
    {
        LeaderboardController.Instance.OnTrophyCollection -=  OnTrophyCollection;
    }

    void OnTrophyCollection(LeaderboardController.ILeaderboardMeta data)
    {
        // Smaller rank numbers are better: with a threshold of 3, ranks 1 to 3 each add one and
        // rank 4 adds nothing.
        if( data.TrophyRank <= m_MinTrophyRank )
        {
            IncrementProgress(1);
        }
    }
}
