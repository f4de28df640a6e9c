/// <summary>
/// An achievement asset that, while active, listens to the card pack screen's reveal event and adds
/// one progress for each revealed trick card whose rarity matches m_Rarity.
/// </summary>
[UnityEngine.CreateAssetMenu(menuName="Achievements/OpenCardRarity")]
public class OpenCardRarityAchievement : FFAchievements.FFAchievementData
{
    [UnityEngine.SerializeField]
    eTrickRarity m_Rarity;

    protected override void OnActivated()
    {
        UISingletonScreen<OpenCardPackScreen>.Instance.OnRevealCard += OnRevealCard;
    }

    public override void OnDeactivated()
    {
        UISingletonScreen<OpenCardPackScreen>.Instance.OnRevealCard -= OnRevealCard;
    }

    void OnRevealCard(CardDefinitionQuantity card)
    {
        // Cards that are not trick cards cast to null and are skipped.
        TrickCardDefinition trickCard = card.Card as TrickCardDefinition;

        if (trickCard != null && trickCard.TrickRarity == m_Rarity)
        {
            IncrementProgress(1);
        }
    }
}
