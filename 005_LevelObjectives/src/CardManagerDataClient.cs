/*
 * Holds the card catalogue, the XP-gated card pools, the starting inventory and the default pack
 * generator as one editor-created asset. The two level queries filter the XP pools by their
 * MinimumXPLevel and flatten the matching pools' card definitions. RunValidation checks that the
 * starting inventory and each XP pool name only cards found in m_CardDefinitions, and that no XP
 * pool holds multi-card template cards. It throws a ValidationException at the first problem it
 * finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Cards/Card Manager Data")]
public class CardManagerDataClient : ScriptableObject, ValidationUtility.IValidatable {
    #region Properties and Exposed Variables
    public XPCardPackPool[] XPCardPools {
        get {
            return m_XPCardPackPools;
        }
    }
    [SerializeField]
    XPCardPackPool[] m_XPCardPackPools;

    public CardDefinition[] CardDefinitions {
        get {
            return m_CardDefinitions;
        }
    }

    [SerializeField]
    CardDefinition[] m_CardDefinitions;

    [Tooltip("What cards the player will start with")]
    [SerializeField]
    CardSet[] m_InitialInventoryCards;
    public CardSet[] InitialInventoryCards {
        get {
            return m_InitialInventoryCards;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Results follow the order of CardDefinitions, not pool order, and pool cards missing from
    /// CardDefinitions are dropped. For example, with pools at levels 1 and 3 and level 2, only the
    /// level-1 pool's cards are returned.
    /// </summary>
    public CardDefinition[] GetCardsUnlockedUptoXPLevel(int level) {
        // The query is lazy, so Contains on the next line runs it again for every catalogue entry.
        var unlockedCards = from x in XPCardPools where x.MinimumXPLevel <= level from c in x.CardPool.CardDefinitions select c;
        return CardDefinitions.Where(x => unlockedCards.Contains(x)).ToArray();
    }

    /// <summary>
    /// Matches the level exactly and keeps pool order, so a card found in two matching pools
    /// appears twice.
    /// </summary>
    public CardDefinition[] GetCardsUnlockedAtXPLevel(int level) {
        return (from x in XPCardPools where x.MinimumXPLevel == level from c in x.CardPool.CardDefinitions select c).ToArray();
    }
    #endregion

    #region Exposed Variables
    [Header("Card Pack Generators")]
    [SerializeField]
    CardPackGeneratorBase m_DefaultCardPackGenerator;

    public CardPackGeneratorBase DefaultCardPackGenerator {
        get {
            return m_DefaultCardPackGenerator;
        }
    }
    #endregion

    public void RunValidation() {
        ValidatePool(m_InitialInventoryCards, "Initial Inventory Cards");
        // A null pool array, a null pool entry or a pool without a CardPool is skipped rather than
        // reported.
        if (m_XPCardPackPools != null) {
            for (int i = 0; i < m_XPCardPackPools.Length; i++) {
                var XPPool = m_XPCardPackPools[i];
                if (XPPool != null && XPPool.CardPool != null) {
                    ValidatePool(XPPool.CardPool.CardDefinitions, "XP Pool #" + i);
                    // This runs only after ValidatePool above has passed, so a pool with unknown
                    // cards is reported as such before any template check.
                    CardDefinition[] poolCards = XPPool.CardPool.CardDefinitions.Where(x => {
                        return (x.IsMultiCardTemplate);
                    }).ToArray();
                    if (poolCards.Length > 0) {
                        throw new ValidationException("Card pool '" + XPPool.CardPool.name + "'. Template cards can not be added to card pools. Template cards are used to generate trick cards at runtime: " + string.Join(", ", poolCards.Select(x => x.name).ToArray()), XPPool.CardPool);
                    }
                }
            }
        }
    }

    private void ValidatePool(IEnumerable<CardSet> pool, string extra) {
        if (pool == null)
            return;

        // Null card sets are skipped, and the cards of the remaining sets are checked together as
        // one sequence.
        var templates = ValidatePool(pool.Where(x => x != null).SelectMany(x => x.CardDefinitions));
        if (templates.Count > 0) {
            throw new ValidationException(string.Format(FSStrings.CardManagerTemplateCardInPool, extra, string.Join(", ", templates.Select(x => x.name).ToArray())), this);
        }
    }

    private void ValidatePool(IEnumerable<CardDefinition> pool, string extra) {
        if (pool == null)
            return;

        var templates = ValidatePool(pool);
        if (templates.Count > 0) {
            throw new ValidationException(string.Format(FSStrings.CardManagerTemplateCardInPool, extra, string.Join(", ", templates.Select(x => x.name).ToArray())), this);
        }
    }

    private List<CardDefinition> ValidatePool(IEnumerable<CardSet> pool) {
        var cards = pool.Where(x => x != null).SelectMany(x => x.CardDefinitions);
        return ValidatePool(cards);
    }

    private List<CardDefinition> ValidatePool(IEnumerable<CardDefinition> pool) {
        // Returns every card not present in the catalogue, keeping duplicates, so an empty result
        // means the pool passed.
        return pool.Where(x => !m_CardDefinitions.Contains(x)).ToList();
    }
}
