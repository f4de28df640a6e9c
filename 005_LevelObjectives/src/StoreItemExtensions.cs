/*
 * Extension helpers read a StoreItem's rewards, costs and name. The character helpers look at
 * ObjectTagRewardPackage rewards whose tag CharacterManager accepts. GetCharacters also follows
 * ItemReferenceReward links through StoreManager's current store collection, so that collection
 * must be set first. CheckPerformance gates items on PerformanceDetector's level. The naming
 * helpers derive locale IDs and icon sprite names from the item name, and a fixed map overrides
 * some sprite names.
 */
using System;
using System.Collections.Generic;
using SelnoRelClient.Store.Core;

public static class StoreItemExtensions
{
    /// <summary>
    /// Keyed by item name. It remaps icons whose asset names differ from the derived ones, and
    /// several items share one upgrade icon.
    /// </summary>
    private static Dictionary<string, string> _storeItemToSpriteMap = new Dictionary<string, string>()
    {
        {StoreItemNames.CowAutosave, SpriteNames.ShopIcon_CowAutosalve},
        {StoreItemNames.CowBlueBlandsRainbowTrail, SpriteNames.ShopIcon_CowBlueBlands},
        {StoreItemNames.CowBlueFlashingDistance, SpriteNames.ShopIcon_CowBlueFlashing},
        {StoreItemNames.CowBlueGoldfish, SpriteNames.ShopIcon_CowBlueGoldfish},
        {StoreItemNames.CowBlueIceFreezesEnemy, SpriteNames.ShopIcon_CowBlueIce},
        {StoreItemNames.CowBluePersistentDamage, SpriteNames.ShopIcon_CowBluePersistent},
        {StoreItemNames.CowBlueProximityFetch, SpriteNames.ShopIcon_CowBlueProximity},
        {StoreItemNames.CowBlueUnfreezeMilk, SpriteNames.ShopIcon_CowBlueUnfreeze},
        {StoreItemNames.CowBulletSpreadUpgrade, SpriteNames.ShopIcon_UpgradeSpray},
        {StoreItemNames.CowDamageUpgrade, SpriteNames.ShopIcon_UpgradeDamage},
        {StoreItemNames.CowEmeraldDoubleProtein, SpriteNames.ShopIcon_UpgradeSpray},
        {StoreItemNames.CowEmeraldPayForMoney, SpriteNames.ShopIcon_CowGreenPay},
        {StoreItemNames.CowExplosion, SpriteNames.ShopIcon_CowRedExplosion},
        {StoreItemNames.CowFireRateUpgrade, SpriteNames.ShopIcon_UpgradeRate},
        {StoreItemNames.CowFlameDestroysBarriers, SpriteNames.ShopIcon_CowRedFlame},
        {StoreItemNames.CowFlameThrower, SpriteNames.ShopIcon_CowRedFlamethrower},
        {StoreItemNames.CowMagnetActive, SpriteNames.ShopIcon_CowRedMagnet},
        {StoreItemNames.CowMagnetUpgrade, SpriteNames.ShopIcon_UpgradeMagnet},
        {StoreItemNames.CowMaxBulletsUpgrade, SpriteNames.ShopIcon_UpgradeMax},
        {StoreItemNames.CowMegaMagnet, SpriteNames.ShopIcon_CowRedBigMagnet},
        {StoreItemNames.CowPowerSpinLieDetector, SpriteNames.ShopIcon_CowRedPower_Lie_Detector},
        {StoreItemNames.CowPowerSpinPiercing, SpriteNames.ShopIcon_CowRedPower_Piercing},
    };
    
    
    /// <summary>
    /// Returns true when there is nothing to filter on: no rewards, or no tag. Otherwise the item
    /// passes only if one of its tag rewards matches characterTag exactly. An item whose rewards
    /// are all other reward types fails.
    /// </summary>
    public static bool CheckCharacter(this StoreItem item, string characterTag)
    {
        if (item.Rewards == null || item.Rewards.Length == 0 || string.IsNullOrEmpty(characterTag))
        {
            return true;
        }
        for (int i = 0; i < item.Rewards.Length; ++i)
        {
            if (item.Rewards[i] is ObjectTagRewardPackage
                && (((ObjectTagRewardPackage)item.Rewards[i]).decryptedTag == characterTag))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Wraps the list overload, so the result holds no repeats and keeps discovery order.
    /// </summary>
    public static string[] GetCharacters(this StoreItem item)
    {
        List<string> characters = new List<string>();
        item.GetCharacters(ref characters);

        return characters.ToArray();
    }

    /// <summary>
    /// Appends to the caller's list and skips names already in it, so shared characters appear
    /// once. Referenced items are looked up by store and item reference and walked recursively,
    /// which includes characters granted only through linked items. A reference that resolves to
    /// null is skipped. Rewards is read without a null check.
    /// </summary>
    public static void GetCharacters(this StoreItem item, ref List<string> characters)
    {
        for (int i = 0; i < item.Rewards.Length; ++i)
        {
            ObjectTagRewardPackage objectTagReward = item.Rewards[i] as ObjectTagRewardPackage;
            if (objectTagReward != null)
            {
                string name = objectTagReward.decryptedTag;
                if (CharacterManager.Instance.IsValidCharacter(objectTagReward.decryptedTag)
                    && !characters.Contains(name))
                {
                    characters.Add(name);
                }
            }
            ItemReferenceReward itemReferenceReward = item.Rewards[i] as ItemReferenceReward;
            if (itemReferenceReward != null)
            {
                StoreItem referencedStoreItem = StoreManager.instance.StoreFrontCollection.GetStoreItem(itemReferenceReward.decryptedStoreRef, itemReferenceReward.decryptedItemRef);
                if (referencedStoreItem != null)
                {
                    referencedStoreItem.GetCharacters(ref characters);
                }
            }
        }
    }

    /// <summary>
    /// Get a character from this item. Don't change signature. By default will return a valid character otherwise null.
    /// </summary>
    /// <param name="requireOwnership">Indicate if the character needs to be owned by the player to be considered valid.</param>
    public static string GetRandomCharacter(this StoreItem item, bool requireOwnership)
    {
        List<string> characters = new List<string>();
        item.GetCharacters(ref characters);
        // Disabled characters are skipped, and so are locked ones when ownership is required.
        // Shuffling first makes the result a random pick among the rest rather than always the
        // first in reward order. Returns null when the list is empty or none qualify.
        Random_Shuffle.Shuffle(characters);
        for (int i = 0; i < characters.Count; ++i)
        {
            if (!CharacterManager.Instance.IsCharacterEnabled(characters[i]))
            {
                continue;
            }
            if (requireOwnership && !CharacterManager.Instance.IsCharacterUnlocked(characters[i]))
            {
                continue;
            }
            return characters[i];
        }
        return null;
    }

    /// <summary>
    /// The first reward carrying one of the three performance tags decides the result, and later
    /// rewards are not checked. Items with no rewards, or with no performance tag, are allowed. For
    /// example, a PerformanceLow item is allowed at UNKNOWN or at MEDIUM and above, but a
    /// PerformanceHigh item only at exactly HIGH.
    /// </summary>
    public static bool CheckPerformance(this StoreItem item)
    {
        if (item.Rewards == null || item.Rewards.Length == 0)
        {
            return true;
        }
        for (int i = 0; i < item.Rewards.Length; ++i)
        {
            if (item.Rewards[i] is ObjectTagRewardPackage)
            {
                string tag = ((ObjectTagRewardPackage)item.Rewards[i]).decryptedTag;
                switch (tag)
                {
                    // These comparisons use the enum's integer order, so reordering
                    // PerformanceLevel changes which devices qualify.
                    case ObjectTags.OBJ_TAG_PerformanceNone:
                        return (int)PerformanceDetector.Instance.performanceLevel >= (int)PerformanceDetector.PerformanceLevel.LOW;
                    case ObjectTags.OBJ_TAG_PerformanceLow:
                        return PerformanceDetector.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.UNKNOWN
                                        || (int)PerformanceDetector.Instance.performanceLevel >= (int)PerformanceDetector.PerformanceLevel.MEDIUM;
                    case ObjectTags.OBJ_TAG_PerformanceHigh:
                        return PerformanceDetector.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Looks only at the item's own tag rewards. Unlike GetCharacters, it does not follow
    /// ItemReferenceReward links, so an item that grants characters only through references returns
    /// false.
    /// </summary>
    public static bool HasKnownCharacters(this StoreItem item)
    {
        for (int i = 0; i < item.Rewards.Length; ++i)
        {
            ObjectTagRewardPackage objectTagReward = item.Rewards[i] as ObjectTagRewardPackage;
            if (objectTagReward != null && CharacterManager.Instance.IsValidCharacter(objectTagReward.decryptedTag))
            {
                // found a character!
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plain prefix plus item name, with none of the variant handling or map overrides that
    /// GetSpriteName applies.
    /// </summary>
    public static string GetGenericItemSpriteName(this StoreItem item)
    {
        return "ShopIcon_" + item.Name;
    }

    public static string GetClothingItemTexturePath(this StoreItem item, string characterTag)
    {
        // characterTag and item.Name fill the format string's first and second arguments, in that
        // order.
        return string.Format(ClothingItemCommon.kResource_TexturePathFormat, characterTag, item.Name);
    }

    public static string GetLocaleId(this StoreItem item)
    {
        return GetLocalisedId(item.Name);
    }

    /// <summary>
    /// Names under the pass asset root are returned whole. Otherwise everything from the last
    /// variant separator on is removed. A name with two separators keeps its first one, and a name
    /// with none comes back unchanged.
    /// </summary>
    public static string GetLocalisedId(string itemName)
    {
        // remove store variant suffix
        if (itemName.StartsWith(StoreSetNames.Pass_AssetRoot))
        {
            return itemName;
        }
        int variantIndex = itemName.LastIndexOf(StoreItem.IN_STORE_NAME_VARIANT_SEPARATOR);
        if (variantIndex < 0)
        {
            return itemName;
        }
        return itemName.Substring(0, variantIndex);
    }
    
    
    public static string GetSpriteName(this StoreItem item)
    {
        string spriteName = string.Empty;
        // Every item under the free asset root shares one sprite, whatever its full name.
        if (item.Name.StartsWith(StoreSetNames.Free_AssetRoot))
        {
            // sprite is named after the root name for store items from this set, instead of the ugly random id of the one we're displaying
            spriteName = string.Format("ShopIcon_{0}", StoreSetNames.Free_AssetRoot);
        }
        else
        {
            // Only the first cost is checked. When it is an in-app purchase, the full name is
            // kept, so each such variant keeps its own icon.
            bool hasSiblingVariants = item.Costs != null
                                    && item.Costs.Length > 0
                                    && item.Costs[0] is InAppPurchaseCost;
            if (!hasSiblingVariants && item.Name.Contains(StoreItem.IN_STORE_NAME_VARIANT_SEPARATOR))
            {
                // The name is cut at the first '_', which is not necessarily the variant
                // separator. For example, Hat_Red_2 gives ShopIcon_Hat.
                spriteName = string.Format("ShopIcon_{0}", item.Name.Split('_')[0]);
            }
            else
            {
                spriteName = string.Format("ShopIcon_{0}", item.Name);
            }
        }

        // The map is checked last and keyed by the exact full name, so it overrides every derived
        // name above, including the free-set case. Names not listed keep their derived sprite.
        if (_storeItemToSpriteMap.ContainsKey(item.Name))
        {
            spriteName = _storeItemToSpriteMap[item.Name];
        }

        return spriteName;
    }
}
