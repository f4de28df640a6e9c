// Stand-in for the game-server client's store item: what it costs, what it gives, and its discount state.
namespace SelnoRelClient.Store.Core
{
    public class StoreItem
    {
        /// <summary>Between an item's name and the number of its variant.</summary>
        public const string IN_STORE_NAME_VARIANT_SEPARATOR = "_";

        public int ItemId;
        public string Name;
        public string Code;
        public string MetaTag;
        public bool Consumable;
        public bool ItemEnabled = true;
        public StoreCostPackage[] Costs = new StoreCostPackage[0];
        public StoreCostPackage[] CostsAlt;
        public StoreRewardPackage[] Rewards = new StoreRewardPackage[0];
        public float DiscountValue;
        public bool IsDiscounted;
    }
}
