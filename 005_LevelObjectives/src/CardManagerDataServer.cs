/*
 * Stores the server-side card tables: one level array per trick rarity, the starting inventory as
 * card names with quantities, and kudos info. GetCardLevel(rarity) picks the rarity's array, and
 * GetMaxCardLevel is that array's last index. GetCardLevel(rarity, cur) looks up one level from
 * that array and clamps levels above the maximum. RunValidation does nothing, so this asset always
 * passes validation.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Cards/Card Manager Data")]
public class CardManagerDataServer : ScriptableObject, ValidationUtility.IValidatable {
    #region Public Methods
    /// <summary>
    /// For a rarity with 5 entries the maximum is 4, so cur 7 logs an error and returns entry 4. A
    /// negative cur is not clamped and throws IndexOutOfRangeException.
    /// </summary>
    public CardManager.CardLevelInfo GetCardLevel(eTrickRarity rarity, int cur) {
        int max = GetMaxCardLevel(rarity);
        if (cur > max) {
            Debug.LogError(string.Format(FSStrings.CardManagerInvalidCardLevel, cur, max));
            cur = max;
        }
        return GetCardLevel(rarity)[cur];
    }

    public int GetMaxCardLevel(eTrickRarity rarity) {
        // An empty array gives -1, so any lookup for that rarity then indexes -1 and throws.
        return GetCardLevel(rarity).Length - 1;   //  -1 because length is 1 based, but max level is 0 based.
    }

    public CardManager.CardLevelInfo[] GetCardLevel(eTrickRarity rarity) {
        switch (rarity) {
            case eTrickRarity.Common:
                return m_CardLevelCommon;
            case eTrickRarity.Uncommon:
                return m_CardLevelUncommon;
            case eTrickRarity.Rare:
                return m_CardLevelRare;
            case eTrickRarity.Epic:
                return m_CardLevelEpic;
            case eTrickRarity.Legendary:
                return m_CardLevelLegendary;
            default:
                // Any rarity outside the five listed throws instead of returning a table.
                throw new NotImplementedException(rarity.ToString());
        }
    }
    #endregion

    #region Server Driven Initial Inventory
    [HeaderAttribute("Server driven initial Inventory")]

    [SerializeField]
    Inventory[] m_InitialInventory;
    public Inventory[] InitialInventory {
        get {
            return m_InitialInventory;
        }
    }

    [System.Serializable]
    public class Inventory {
        public string CardName;
        public int Quantity;
    }
    #endregion


    #region Upgrade Card Info
    [HeaderAttribute("Upgrade Info by Rarity")]

    [FormerlySerializedAs("m_UpgradeInfoCommon")]
    [SerializeField]
    CardManager.CardLevelInfo[] m_CardLevelCommon;

    [FormerlySerializedAs("m_UpgradeInfoUncommon")]
    [SerializeField]
    CardManager.CardLevelInfo[] m_CardLevelUncommon;


    [FormerlySerializedAs("m_UpgradeInfoRare")]
    [SerializeField]
    CardManager.CardLevelInfo[] m_CardLevelRare;

    [FormerlySerializedAs("m_UpgradeInfoEpic")]
    [SerializeField]
    CardManager.CardLevelInfo[] m_CardLevelEpic;

    [FormerlySerializedAs("m_UpgradeInfoLegendary")]
    [SerializeField]
    CardManager.CardLevelInfo[] m_CardLevelLegendary;
    #endregion

    #region Kudos Variables
    public CardManager.KudosInfo[] KudosInfo {
        get {
            return m_KudosInfo;
        }
    }
    [HeaderAttribute("Kudos")]
    [SerializeField]
    CardManager.KudosInfo[] m_KudosInfo;
    #endregion

    /// <summary>
    /// Empty body, so validating this asset never throws.
    /// </summary>
    public void RunValidation() {

    }
}
