/*
 * Singleton component that finds pack generators in its data asset by asset name. It also builds
 * packs by choosing a generator from the reward package's runtime type. A null package, or a type
 * matching neither branch, logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardPackManager : SingletonMonoBehaviour<CardPackManager> {
    #region Variables and Properties
    [SerializeField] CardPackManagerData m_Data;
    protected CardPackManagerData Data {
        get {
            return m_Data;
        }
    }
    #endregion
    #region Public Methods
    public CardPackGeneratorBase GetCardPackGeneratorByName(string name) {
        for (int i = 0; i < m_Data.CardPackGenerators.Length; i++) {
            // Case-sensitive exact match on the asset name, and the first match wins. Null
            // generator entries would throw here.
            if (m_Data.CardPackGenerators[i].name.Equals(name)) {
                return m_Data.CardPackGenerators[i];
            }
        }
        return null;
    }

    public List<CardDefinition> GenerateCardPack(List<CardDefinition> cardPool, CardPackRewardPackageBase rewardPackage) {
        if (rewardPackage == null) {
            Debug.LogError(FSStrings.CardManagerNullRewardPackage);
            return null;
        }

        if (rewardPackage is SpecificCardPackRewardPackage) {
            // A new generator is made on each call, so any state a generator keeps in its fields
            // is not shared between packs.
            var temp = new CardPackGeneratorSpecific();
            return temp.GeneratePack(cardPool, rewardPackage);
        }

        if (rewardPackage is RandomCardPackRewardPackage) {
            var temp = new CardPackGeneratorRandom();
            return temp.GeneratePack(cardPool, rewardPackage);
        }
        Debug.LogError(FSStrings.CardManagerUnknownRewardPackage + rewardPackage.GetType());
        return null;
    }
    #endregion
}
