/*
 * Adds one unit of progress each time ScoreEventTrigger fires an event whose name equals the
 * configured one, listening only between activation and deactivation. The name compared is the
 * unlocalised key the trigger passes.
 */
using UnityEngine;
using FFAchievements;

[CreateAssetMenu( menuName = "Achievements/ScoreEventAchievement" )]
public class ScoreEventAchievement : FFAchievementData
{
    [SerializeField, UILocalisation]
    private string m_ScoreEventTrickName;

    protected override void OnActivated()
    {
        ScoreEventTrigger.OnScoreEvent += OnScoreEvent;
    }

    public override void OnDeactivated()
    {
        ScoreEventTrigger.OnScoreEvent -= OnScoreEvent;
    }

    private void OnScoreEvent( string trickName )
    {
        if( trickName == m_ScoreEventTrickName )
        {
            IncrementProgress( 1 );
        }
    }
}
