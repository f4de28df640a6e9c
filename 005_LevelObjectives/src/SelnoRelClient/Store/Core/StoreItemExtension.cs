using SelnoRelClient.MiderelTrollRace2.StoreItems;
using System.Collections.Generic;
using UnityEngine;

namespace SelnoRelClient.Store.Core
{
    public static class StoreItemExtension
    {
        /// <summary>
        /// This function will backup any costs to a "Costs Alt", which can be restored by calling RemoveDiscount.
        /// NOTE: There is a "Discounted" boolean to ensure RemoveDiscount isn't called when we've yet to enter a discounted state.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="p_coinDiscount"> Coin Discount amount in float (0 to 1) </param>
        /// <param name="p_gemDiscount"> Gem Discount amount in float (0 to 1) </param>
        public static void SetDiscountedCosts(this StoreItem item, float p_coinDiscount, float p_gemDiscount)
        {
            // The discount is always computed from the undiscounted costs, so applying it twice
            // does not compound.
            StoreCostPackage[] undiscountedCosts = item.GetUndiscountedCosts();
            List<StoreCostPackage> costPackageList = new List<StoreCostPackage>(undiscountedCosts.Length);

            bool coinDiscount = false;
            bool gemDiscount = false;

            for (int i = 0; i < undiscountedCosts.Length; i++)
            {
                CoinPackage coinPackage = undiscountedCosts[i] as CoinPackage;
                GemPackage gemPackage = undiscountedCosts[i] as GemPackage;
                StoreCostPackage costPackage;

                // These packages are then encrypted later. Since a raw "int" isn't actually serialized... Useless values.
                if (coinPackage != null)
                {
                    // A discount of 99% or more drops that currency's cost entirely rather than
                    // pricing it at about zero. For example, 200 coins at a 0.25 discount costs
                    // 150.
                    if (p_coinDiscount < 0.99f)
                        costPackage = new CoinPackage { decryptedCoins = Mathf.RoundToInt(coinPackage.decryptedCoins * (1 - p_coinDiscount)) };
                    else
                        costPackage = null;

                    coinDiscount = true;
                    coinPackage.Encrypt();
                }
                else if (gemPackage != null)
                {
                    if (p_gemDiscount < 0.99f)
                        costPackage = new GemPackage { decryptedGems = Mathf.RoundToInt(gemPackage.decryptedGems * (1 - p_gemDiscount)) };
                    else
                        costPackage = null;

                    gemDiscount = true;
                    gemPackage.Encrypt();
                }
                else
                {
                    costPackage = undiscountedCosts[i];
                }

                if(costPackage != null)
                    costPackageList.Add(costPackage);
            }


            item.SetDiscountedCosts(costPackageList.ToArray());
            if (coinDiscount)
            {
                // When both currencies are present, the coin rate is reported.
                item.DiscountValue = p_coinDiscount;
            }
            else if (gemDiscount)
            {
                item.DiscountValue = p_gemDiscount;
            }
            else
            {
                item.DiscountValue = 0;
            }
        }

        /// <summary>
        /// This function will backup any costs to a "Costs Alt", which can be restored by calling RemoveDiscount.
        /// NOTE: There is a "Discounted" boolean to ensure RemoveDiscount isn't called when we've yet to enter a discounted state.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="p_costPackages"> All the discounted statecost packages to be set. Will be later encrypted. </param>
        public static void SetDiscountedCosts(this StoreItem item, StoreCostPackage[] p_costPackages)
        {
            // The originals are backed up only on the first discount, so a later discount cannot
            // overwrite the backup with already-discounted costs.
            if (!item.IsDiscounted)
            {
                item.CostsAlt = item.Costs;
            }

            item.IsDiscounted = true;
            item.Costs = p_costPackages;
        }

        public static void RemoveDiscount(this StoreItem item)
        {
            // Without a prior discount, CostsAlt holds no backup, so restoring from it is refused.
            if (!item.IsDiscounted)
            {
                Debug.LogError("Attmpting to remove a discount that doesn't exist! " + item.Name);
                return;
            }

            item.Costs = item.CostsAlt;
            item.DiscountValue = 0;
            item.IsDiscounted = false;
        }

        public static StoreCostPackage[] GetUndiscountedCosts(this StoreItem item)
        {
            if (item.IsDiscounted)
            {
                return item.CostsAlt;
            }
            else
            {
                return item.Costs;
            }
        }
    }
}
