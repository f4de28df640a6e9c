using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds a pack in three stages: sparks and tickets, then guaranteed and drop-rate picks of unique
/// tricks up to MaxUniqueTricks, then drop-rate duplicates of tricks already in the pack until
/// TargetCards is reached.
/// </summary>
public class CardPackGeneratorRandom : CardPackGeneratorBase {
    //	used to generate New card pack based on rarity drop rate and guaranteed drops.

    #region kTrick and Power-Up counter

    int targetCards; // Per pack

    int m_MaxCardsPerCount;

    #endregion

    #region Rarity
    public struct RarityEntry {
        public float DropRate;
        public int GuaranteedCount;
    }
    RarityEntry m_Common;
    RarityEntry m_Uncommon;
    RarityEntry m_Rare;
    RarityEntry m_Epic;
    RarityEntry m_Legendary;

    int m_MinSparks;
    int m_MaxSparks;

    int m_MinTickets;
    int m_MaxTickets;
    #endregion

    #region session messages
    List<CardDefinition> nonmixedCards;
    List<CardDefinition> sessionCards;
    #endregion

    #region Math data
    // used in the context of setting thresholds where there is a single distribution and values must be split up in 'chunks'
    // based on each entry's drop rate.
    float common;
    float uncommon;
    float rare;
    float epic;
    float legendary;
    #endregion

    #region Generate Card Pack
    float TotalDropRate() {
        return CummulativeTransformAmount();
    }

    /// <summary>
    /// Generates a card pack from the reward package.
    /// </summary>
    public override List<CardDefinition> GeneratePack(IList<CardDefinition> cardPool, CardPackRewardPackageBase rewardPackage, int totalCardsInPack = 0) {
        // write all 'reward package' variables to this 'generator' for future compatibility with the possibility of a new
        // generator - which can work off the back of one reward package type as indicated on the inspector
        sessionCards = new List<CardDefinition>();
        sessionCards.Clear();
        nonmixedCards = new List<CardDefinition>();
        InitWithRewardPackage(rewardPackage as RandomCardPackRewardPackage);
        // add all sparks & tickets. min max is used incase we want to modify the range easily via server driven.
        if (m_MaxSparks > 0 && m_MinSparks < m_MaxSparks) {
            int sparkCount = UnityEngine.Random.Range(m_MinSparks, m_MaxSparks);
            for (int s = 0; s < sparkCount; s++) {
                sessionCards.Add(CardManager.Instance.GetCardByName("power_up_sparks"));
            }
        }

        if (m_MaxTickets > 0 && m_MinTickets < m_MaxTickets) {
            // This condition always holds once the outer check passes.
            if (m_MinTickets > 0 || m_MaxTickets > 0) {
                int ticketCount = UnityEngine.Random.Range(m_MinTickets, m_MaxTickets);
                for (int t = 0; t < ticketCount; t++) {
                    sessionCards.Add(CardManager.Instance.GetCardByName(CardManager.TicketCardName));
                }
            }
        }

        // This is live. Therefore any unlocked cards are added the moment the card packs are generated
        // - and not when the unlock takes place.

        // get all unlocked cards by return, and then add them / function insertion by reference
        List<CardDefinition> unlockedCards = cardPool.Where(x => IsTrickCard(x)).ToList();
        // Only upgradable trick cards from the pool take part in the random picks.
        nonmixedCards.AddRange(unlockedCards);

        // then count them /create card count / return type as list
        List<CardDefinition> mixedCards = new List<CardDefinition>();
        CreateCardCountList(nonmixedCards, mixedCards);

        // then work out unlock the tricks thay are unlocked / list by reference
        List<CardDefinition> unlockedTricks = new List<CardDefinition>();
        // add the unique tricks to the list
        mixedCards.ForEach(x => {
            if (!unlockedTricks.Contains(x)) {
                unlockedTricks.Add(x);
            }
        });
        unlockedTricks.ForEach(x => mixedCards.Remove(x));
        RefreshRateMath();

        // A roll that lands exactly on a threshold, or any roll when all rates are zero, matches
        // no branch and falls through to the any-rarity fallback below.
        while(unlockedTricks.Count < m_MaxCardsPerCount) {
            float randomFloat = UnityEngine.Random.Range(0f, TotalDropRate());
            bool picked = false;
            if (randomFloat >= 0 && randomFloat < common) {
                picked = HasPickedCard(nonmixedCards, unlockedTricks, eTrickRarity.Common, false);
            }
            else if (randomFloat > common && randomFloat < uncommon) {
                picked = HasPickedCard(nonmixedCards, unlockedTricks, eTrickRarity.Uncommon, false);
            }
            else if (randomFloat > uncommon && randomFloat < rare) {
                picked = HasPickedCard(nonmixedCards, unlockedTricks, eTrickRarity.Rare, false);
            }
            else if (randomFloat > rare && randomFloat < epic) {
                picked = HasPickedCard(nonmixedCards, unlockedTricks, eTrickRarity.Epic, false);
            }
            else if (randomFloat > epic && randomFloat < legendary) {
                picked = HasPickedCard(nonmixedCards, unlockedTricks, eTrickRarity.Legendary, false);
            }

            // we've already included the card before - let's add a random chosen card to the pack!
            if(!picked) {
                // The rarity argument is ignored when duplicates are allowed, so any trick from
                // the pool may be added, including one already picked.
                picked = HasPickedCard(nonmixedCards, unlockedTricks, eTrickRarity.Common, true);
                if(!picked) {
                    Debug.LogWarning(String.Format(FSStrings.CardManagerNonDuplicateTrick, m_MaxCardsPerCount, unlockedTricks.Count));
                    break;
                }
            }
        }

        // With no tricks, the pack holds only sparks and tickets.
        if (unlockedTricks.Count == 0) {
            Debug.LogException(new Exception(FSStrings.CardManagerNoUnlockedTricks));
            return sessionCards;
        }

        sessionCards.AddRange(mixedCards);
        sessionCards.AddRange(unlockedTricks);

        // Caps the duplicate loop, because rolls that pick nothing, such as a rarity absent from
        // the pack, never add a card.
        int maxIterations = 1000;
        while (sessionCards.Count < targetCards) {
            if(maxIterations-- <= 0) {
                Debug.LogException(new Exception(FSStrings.CardManagerTooManyIterations));
                break;
            }
            float randomFloat = UnityEngine.Random.Range(0f, TotalDropRate());
            // common
            if (randomFloat >= 0 && randomFloat < common) {
                // Copies a trick of this rarity already in the pack, so rarities not yet present
                // can never be added here.
                PickRandomCard(sessionCards, eTrickRarity.Common);
            }
            // uncommon
            else if (randomFloat > common && randomFloat < uncommon) {
                PickRandomCard(sessionCards, eTrickRarity.Uncommon);
            }
            // rare
            else if (randomFloat > uncommon && randomFloat < rare) {
                PickRandomCard(sessionCards, eTrickRarity.Rare);
            }
            // epic
            else if (randomFloat > rare && randomFloat < epic) {
                PickRandomCard(sessionCards, eTrickRarity.Epic);
            }
            // legendary
            else if (randomFloat > epic && randomFloat < legendary) {
                PickRandomCard(sessionCards, eTrickRarity.Legendary);
            }
        }

        return sessionCards;
    }

    /// <summary>
    /// Adds one random trick of the given rarity that is not already in output, unless allowDupes
    /// is set, in which case any trick qualifies regardless of rarity. Returns false when no card
    /// qualifies.
    /// </summary>
    bool HasPickedCard(List<CardDefinition> fullDefs, List<CardDefinition> output, eTrickRarity rarity, bool allowDupes) {
        var availableCards = fullDefs.Where(x => {
            if (allowDupes)
                return IsTrickCard(x);

            if (!IsTrickCard(x, rarity))
                return false;

            return !output.Contains(x);
        }).ToList();

        int random = UnityEngine.Random.Range(0, availableCards.Count);
        if (availableCards.Count > 0) {
            output.Add(availableCards[random]);
            return true;
        }
        return false;
    }

    bool PickRandomCard(List<CardDefinition> cardSet, eTrickRarity rank) {
        var availableCards = cardSet.Where(x => IsTrickCard(x, rank)).ToList();

        int random = UnityEngine.Random.Range(0, availableCards.Count);
        if (availableCards.Count > 0) {
            cardSet.Add(availableCards[random]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops at the first rarity pick that fails, so a guaranteed count larger than the available
    /// unique tricks adds only what exists.
    /// </summary>
    void AddUniqueTricksToPack(List<CardDefinition> fullDefs, List<CardDefinition> output, int count, eTrickRarity rank) {
        for (int i = 0; i < count; i++) {
            if (!HasPickedCard(fullDefs, output, rank, false)) {
                Debug.LogWarning(FSStrings.CardManagerCouldNotAddUniqueTrick + rank);
                break;
            }
        }
    }

    // create the trick card count and total card count
    void CreateCardCountList(List<CardDefinition> fullDefs, List<CardDefinition> output) {
        // for tricks, yo.
        AddUniqueTricksToPack(fullDefs, output, m_Common.GuaranteedCount, eTrickRarity.Common);
        AddUniqueTricksToPack(fullDefs, output, m_Uncommon.GuaranteedCount, eTrickRarity.Uncommon);
        AddUniqueTricksToPack(fullDefs, output, m_Rare.GuaranteedCount, eTrickRarity.Rare);
        AddUniqueTricksToPack(fullDefs, output, m_Epic.GuaranteedCount, eTrickRarity.Epic);
        AddUniqueTricksToPack(fullDefs, output, m_Legendary.GuaranteedCount, eTrickRarity.Legendary);
    }

    // total up the amount in sum
    float CummulativeTransformAmount() {
        float value = 0f;
        value += m_Common.DropRate;
        value += m_Uncommon.DropRate;
        value += m_Rare.DropRate;
        value += m_Epic.DropRate;
        value += m_Legendary.DropRate;
        return value;
    }

    /// <summary>
    /// The package must be a RandomCardPackRewardPackage; any other type leaves the cast null and
    /// the first access throws.
    /// </summary>
    void InitWithRewardPackage(RandomCardPackRewardPackage rewardPackage) {
        targetCards = rewardPackage.TargetCards;
        m_MaxCardsPerCount = rewardPackage.MaxUniqueTricks;

        m_Common.DropRate = rewardPackage.CommonRarity.DecryptedDropRate;
        m_Common.GuaranteedCount = rewardPackage.CommonRarity.DecryptedGuaranteedCount;

        m_Uncommon.DropRate = rewardPackage.UncommonRarity.DecryptedDropRate;
        m_Uncommon.GuaranteedCount = rewardPackage.UncommonRarity.DecryptedGuaranteedCount;

        m_Rare.DropRate = rewardPackage.RareRarity.DecryptedDropRate;
        m_Rare.GuaranteedCount = rewardPackage.RareRarity.DecryptedGuaranteedCount;

        m_Epic.DropRate = rewardPackage.EpicRarity.DecryptedDropRate;
        m_Epic.GuaranteedCount = rewardPackage.EpicRarity.DecryptedGuaranteedCount;

        m_Legendary.DropRate = rewardPackage.LegendaryRarity.DecryptedDropRate;
        m_Legendary.GuaranteedCount = rewardPackage.LegendaryRarity.DecryptedGuaranteedCount;

        m_MinSparks = rewardPackage.MinSparks;
        m_MaxSparks = rewardPackage.MaxSparks;

        m_MinTickets = rewardPackage.MinTickets;
        m_MaxTickets = rewardPackage.MaxTickets;
    }
    #endregion

    #region Math
    // used to work out thresholds based on running values, so we can make smart assumptions as to what rarity a card is based on a single distribution of values between 0 and
    // the total amount of the drop rates of all the cards added together.
    void RefreshRateMath() {
        // Running totals split 0 to the sum of drop rates into bands. Rates 60, 30, 10, 0, 0 give
        // bands up to 60 for common, 90 for uncommon, and 100 for rare.
        common = m_Common.DropRate;
        uncommon = common + m_Uncommon.DropRate;
        rare = uncommon + m_Rare.DropRate;
        epic = rare + m_Epic.DropRate;
        legendary = epic + m_Legendary.DropRate;
    }

    bool IsTrickCard(CardDefinition a) {
        return a.Category == CardDefinition.CardCategory.Trick && CardManager.IsUpgradable(a);
    }

    bool IsTrickCard(CardDefinition a, eTrickRarity rarity) {
        // The first check ensures the card is a trick, so the cast is expected to succeed.
        return IsTrickCard(a) && (a as TrickCardDefinition).TrickRarity == rarity;
    }
    #endregion
}
