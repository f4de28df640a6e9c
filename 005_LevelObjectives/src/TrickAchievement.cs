/*
 * Achievement asset that, while activated, subscribes to trick starts and adds one progress each
 * time the started trick uses the configured card; deactivating unsubscribes.
 */
using FFAchievements;
using UnityEngine;

[CreateAssetMenu(menuName = "Achievements/TrickAchievement")]
public class TrickAchievement : FFAchievementData
{
    [SerializeField] private TrickCardDefinition m_TrickCard;

    protected override void OnActivated()
    {
        TrickController.Instance.OnTrickBegan += OnTrickBegan;
    }

    public override void OnDeactivated()
    {
        TrickController.Instance.OnTrickBegan -= OnTrickBegan;
    }

    private void OnTrickBegan(TrickController.TrickDef obj)
    {
        if (obj.CardDefinition == m_TrickCard)
            IncrementProgress(1);
    }
}
