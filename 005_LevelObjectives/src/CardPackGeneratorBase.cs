/*
 * Base pack generator whose GeneratePack returns a new empty list. Subclasses override it to build
 * packs from a card pool and reward package.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardPackGeneratorBase : ScriptableObject {

    #region Generate Pack
    public virtual List<CardDefinition> GeneratePack(IList<CardDefinition> cardPool, CardPackRewardPackageBase rewardPackage, int totalCardCount = 0) {
        return new List<CardDefinition>();
    }
    #endregion
}
