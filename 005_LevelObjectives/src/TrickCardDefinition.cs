/*
 * A trick card whose point and kudos values scale with its upgrade level. The parameterless
 * getters read the card's current level from CardManager and call the overload that takes a level.
 * Point values multiply the TrickData base by the rarity-and-level multiplier, and kudos values
 * come from a rarity-and-level lookup that may be empty.
 */
using UnityEngine;

public class TrickCardDefinition : CardDefinition
{
    [Header("Trick Variables", order = 100)]
    public eLoadoutCategory LoadoutCategory;
    public eTrickRarity TrickRarity;
    public bool Signature;
    public TrickData TrickData;

    public bool Upgradable = true;
    /// <summary>
    /// The loadout slot the card goes to when a default loadout is filled in.
    /// </summary>
    public InputController.State DirectionPreference = InputController.State.None;

    /// <summary>
    /// The card's upgrade level as the card manager holds it.
    /// </summary>
    public int GlobalUpgradeLevel
    {
        get { return GetUpgradeLevel(); }
    }

    public string CardTextShort
    {
        get { return CardText + "!"; }
    }

    public int GetUpgradeLevel()
    {
        return CardManager.Instance.InventoryUpgradeLevel(this);
    }

    public float GetImmediatePoints()
    {
        return GetImmediatePoints(GetUpgradeLevel());
    }

    public float GetPointsPerMeter()
    {
        return GetPointsPerMeter(GetUpgradeLevel());
    }

    public float GetImmediatePoints(int level)
    {
        var levelInfo = CardManager.Instance.GetCardLevelInfo(TrickRarity, level);
        // Mathf.Round sends halves to the even integer: a base of 10 with multiplier 1.25 gives
        // 12.5, returned as 12.
        return Mathf.Round(TrickData.ImmediatePoints*levelInfo.PointsMultiplier);
    }

    public float GetPointsPerMeter(int level)
    {
        var levelInfo = CardManager.Instance.GetCardLevelInfo(TrickRarity, level);
        return Mathf.Round(TrickData.PointsPerMeter * levelInfo.PointsMultiplier);
    }

    public float GetAerialSignatureKudos()
    {
        return GetAerialSignatureKudos(GetUpgradeLevel());
    }

    public float GetAerialSignatureKudos(int level)
    {
        // Non-signature cards return 0 without a lookup; a missing kudos entry also gives 0.
        if (Signature)
        {
            var kudosInfo = CardManager.Instance.GetKudosUpgradeInfo(TrickRarity, level);
            if (kudosInfo != null)
                return kudosInfo.Value.AerialSignatureKudos;
        }
        return 0.0f;
    }

    public float GetGrindSignatureKudos()
    {
        return GetGrindSignatureKudos(GetUpgradeLevel());
    }

    public float GetGrindSignatureKudos(int level)
    {
        if (Signature)
        {
            var kudosInfo = CardManager.Instance.GetKudosUpgradeInfo(TrickRarity, level);
            if (kudosInfo != null)
                return kudosInfo.Value.GrindSignatureKudos;
        }
        return 0.0f;
    }

    public float GetKudosPerSecond()
    {
        return GetKudosPerSecond(TrickRarity, GetUpgradeLevel());
    }

    /// <summary>
    /// Takes the rarity as a parameter instead of the card's own, and ignores Signature.
    /// </summary>
    public float GetKudosPerSecond(eTrickRarity trickRarity, int level)
    {
        var kudosInfo = CardManager.Instance.GetKudosUpgradeInfo(trickRarity, level);
        if (kudosInfo != null)
            return kudosInfo.Value.KudosPerSecond;
        return 0.0f;
    }
}
