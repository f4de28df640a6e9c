/*
 * Builds a fixed pack from a SpecificCardPackRewardPackage by adding each entry's named card,
 * looked up through CardManager, Quantity times. The card pool argument is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Cards/Card Pack Generators/Specific")]
public class CardPackGeneratorSpecific : CardPackGeneratorBase {
    #region generate specific pack
    [SerializeField]
    SpecificCardPackRewardPackage.CardEntry[] m_TargetCardPack;

    public override List<CardDefinition> GeneratePack(IList<CardDefinition> cardPool, CardPackRewardPackageBase rewardPackage, int totalCardCount = 0) {
        // Any other package type casts to null, and reading Length below then throws
        // NullReferenceException.
        m_TargetCardPack = (rewardPackage as SpecificCardPackRewardPackage).TargetCardPack;

        // totalCardCount only sets the list's starting capacity. Entries {A, 2} and {B, 1} give
        // [A, A, B].
        List<CardDefinition> cardDef = new List<CardDefinition>(totalCardCount);

        for (int i = 0; i < m_TargetCardPack.Length; i++) {
            for (int inner = 0; inner < m_TargetCardPack[i].Quantity; inner++) {
                cardDef.Add(CardManager.Instance.GetCardByName(m_TargetCardPack[i].CardName));
            }
        }
        return cardDef;
    }
    #endregion
}
