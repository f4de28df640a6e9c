/*
 * Holds the perks of the chosen cards and forwards perk calls to them by type. SetActivePerks
 * rebuilds the list and filters multi-card templates by the player's current outfit. Every other
 * method scans the list and matches a card's perk by exact runtime type, so subclasses of the
 * requested type do not match. Trigger and stop reach every matching card, while the getters use
 * the first match.
 */
using System;
using System.Collections.Generic;
using SelnoRelClient.Store.Core;
using UnityEngine;

public class PerkController : SingletonMonoBehaviour<PerkController>
{
    private List<CardDefinition> m_perks = new List<CardDefinition>();

    public void SetActivePerks(CardDefinition[] cards)
    {
        // Replaces the previous set rather than extending it; null cards are skipped and
        // duplicates are kept, so the same perk can fire twice.
        this.m_perks.Clear();

        for (int i = 0; i < cards.Length; i++)
        {
            bool addPerk = false;

            if (cards[i] != null && cards[i].IsMultiCardTemplate)
            {
                CardDefinition templatePerk = cards[i].MultiCardName;
                CardDefinition.CardCategory templateType = cards[i].MultiCardType;
                // Board and Character templates are kept only when the equipped "Skateboard" or
                // "Character" outfit name equals the name of the template card's store item. Every
                // other category, Trick included, is kept here, and tricks are checked when
                // triggered.
                switch (templateType)
                {
                    case CardDefinition.CardCategory.Board:
                        StoreItem storeItem = StoreManager.instance.StoreFrontCollection.GetStoreItem(templatePerk.StoreID);
                        if (SingletonMonoBehaviour<CharacterManager>.Instance.CurrentOutfit["Skateboard"].Equals(((ClientStoreItem)storeItem).Name))
                        {
                            addPerk = true;
                        }
                        break;
                    case CardDefinition.CardCategory.Character:
                        StoreItem storeItem2 = StoreManager.instance.StoreFrontCollection.GetStoreItem(templatePerk.StoreID);
                        if (SingletonMonoBehaviour<CharacterManager>.Instance.CurrentOutfit["Character"].Equals(((ClientStoreItem)storeItem2).Name))
                        {
                            addPerk = true;
                        }
                        break;
                    default:
                        addPerk = true;
                        break;
                }
            }
            else if (cards[i] != null)
            {
                addPerk = true;
            }

            if (addPerk)
            {
                this.m_perks.Add(cards[i]);
            }
        }
    }

    public bool TriggerPerk(Type perk, PerkDataBase data)
    {
        bool result = false;

        for (int i = 0; i < this.m_perks.Count; i++)
        {
            if (this.m_perks[i] == null || this.m_perks[i].Perk == null )
            {
                continue;
            }

            if (this.m_perks[i].Perk.GetType() == perk)
            {
                // A trick template fires only when the trick text in the data, read as
                // Perk_SenseiData, equals its template card's text.
                if (this.m_perks[i].IsMultiCardTemplate && this.m_perks[i].MultiCardType == CardDefinition.CardCategory.Trick)
                {
                    Perk_SenseiData trick = data as Perk_SenseiData;
                    if (!trick.TrickText.Equals(this.m_perks[i].MultiCardName.CardText))
                    {
                        continue;
                    }
                }
                
                bool test = this.m_perks[i].Perk.TriggerPerk(data);
                if (test)
                {
                    // Returns true if any matching perk reported a trigger, even when later ones
                    // return false.
                    result = test;
                }
            }
        }

        return result;
    }

    public bool PerkContainsParticles(Type perk)
    {
        for (int i = 0; i < this.m_perks.Count; i++)
        {
            if (this.m_perks[i] == null || this.m_perks[i].Perk == null)
            {
                continue;
            }

            if (this.m_perks[i].Perk.GetType() == perk)
            {
                if (this.m_perks[i].Perk is Perk_Sensei)
                {
                    // Only a Perk_Sensei reports particles; any other requested type gives false.
                    return (this.m_perks[i].Perk as Perk_Sensei).HasParticles;
                }
            }
        }

        return false;
    }

    public void StopPerk(Type perk)
    {
        for (int i = 0; i < this.m_perks.Count; i++)
        {
            if (this.m_perks[i] == null || this.m_perks[i].Perk == null)
            {
                continue;
            }

            if (this.m_perks[i].Perk.GetType() == perk)
            {
                this.m_perks[i].Perk.StopPerk();
            }
        }
    }

    public float GetMultiplier(Type perk)
    {
        for (int i = 0; i < this.m_perks.Count; i++)
        {
            if (this.m_perks[i] == null || this.m_perks[i].Perk == null)
            {
                continue;
            }

            if (this.m_perks[i].Perk.GetType() == perk)
            {
                // The first matching card decides; with none, 0 is returned, the same as
                // PerkBase's default.
                return this.m_perks[i].Perk.GetMultiplier();
            }
        }
        return 0f;
    }

    public int GetScoreBonus(Type perk)
    {
        for (int i = 0; i < this.m_perks.Count; i++)
        {
            if (this.m_perks[i] == null || this.m_perks[i].Perk == null)
            {
                continue;
            }

            if (this.m_perks[i].Perk.GetType() == perk)
            {
                return this.m_perks[i].Perk.GetScoreBonus();
            }
        }
        return 0;
    }

    public bool IsPerkActive(Type perk)
    {
        for (int i = 0; i < this.m_perks.Count; i++)
        {
            if (this.m_perks[i] == null || this.m_perks[i].Perk == null)
            {
                continue;
            }

            if (this.m_perks[i].Perk.GetType() == perk)
            {
                return true;
            }
        }
        return false;
    }
}
