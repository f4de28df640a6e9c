/*
 * An objective reward that grants one random trick card of the configured rarity. The card is
 * picked from those unlocked up to the player's current XP level that CardManager reports as
 * upgradable. The chosen card is added to the inventory and returned as a one-element array. With
 * no candidate, nothing is added and null is returned.
 */
using System;
using UnityEngine;
using SelnoRelClient.Store;
using System.Collections.Generic;

public class CardReward : BaseObjectiveReward
{
    [SerializeField] eTrickRarity m_CardRarity = eTrickRarity.Common;
    public eTrickRarity CardRarity { get { return m_CardRarity; } }
    [SerializeField] Color m_Colour = new Color();
    [SerializeField] private string m_OverrideObjectiveText;

    public override void PrepareReward()
    {
        // Do nothing atm
    }

    public override CardDefinition[] CollectReward()
    {
        List<TrickCardDefinition> tricks = new List<TrickCardDefinition>();
        CardDefinition[] cards = CardManager.Instance.GetCardsUnlockedUptoXPLevel(XPManager.Instance.CurrentXPLevel.XPLevel);

        for (int i = 0; i < cards.Length; i++)
        {
            if( cards[i] is TrickCardDefinition && (cards[i] as TrickCardDefinition).TrickRarity == m_CardRarity )
            {
                if( CardManager.IsUpgradable( cards[i] ) )
                    tricks.Add(cards[i] as TrickCardDefinition);
            }
        }

        if (tricks.Count > 0)
        {
            // The integer Range excludes its maximum, so with 3 candidates the index is 0, 1 or 2.
            int randomIndex = UnityEngine.Random.Range(0, tricks.Count);
            CardManager.Instance.AddToInventory(tricks[randomIndex], true);
            return new CardDefinition[] { tricks[randomIndex] };
        }
        else
        {
            // Callers must handle null when no unlocked, upgradable card of this rarity exists.
            return null;
        }
    }

    public override int GetRewardItemCount() { return 1; }
    public override UnityEngine.Color GetRewardColour() { return m_Colour; }
    public override string GetRewardLocalisation()
    {
        // A non-empty override text is returned as-is in place of the rarity key. Otherwise the
        // switch maps the rarity to its key, with Common and any unlisted value falling to the
        // default.
        if (!string.IsNullOrEmpty(m_OverrideObjectiveText))
        {
            return m_OverrideObjectiveText;
        }

        switch (this.CardRarity)
        {
            case eTrickRarity.Epic:
                return LocalisationEnum.Rarity_Epic.ToString();
            case eTrickRarity.Legendary:
                return LocalisationEnum.Rarity_Legendary.ToString();
            case eTrickRarity.Rare:
                return LocalisationEnum.Rarity_Rare.ToString();
            case eTrickRarity.Uncommon:
                return LocalisationEnum.Rarity_Uncommon.ToString();
            default:
                return LocalisationEnum.Rarity_Common.ToString();
        }
    }
}
