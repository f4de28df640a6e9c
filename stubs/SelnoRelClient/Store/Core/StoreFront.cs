// Stand-in for the game-server client's store front: a named, numbered list of store items.
namespace SelnoRelClient.Store.Core
{
    public class StoreFront
    {
        public int StoreFrontId;
        public string Name;
        public StoreItem[] Items = new StoreItem[0];

        /// <summary>Masks every cost and reward of every item with fresh keys.</summary>
        public void Encrypt()
        {
            foreach (StoreItem item in Items)
            {
                if (item == null)
                {
                    continue;
                }
                EncryptAll(item.Costs);
                EncryptAll(item.CostsAlt);
                if (item.Rewards != null)
                {
                    foreach (StoreRewardPackage reward in item.Rewards)
                    {
                        if (reward != null)
                        {
                            reward.Encrypt();
                        }
                    }
                }
            }
        }

        static void EncryptAll(StoreCostPackage[] costs)
        {
            if (costs == null)
            {
                return;
            }
            foreach (StoreCostPackage cost in costs)
            {
                if (cost != null)
                {
                    cost.Encrypt();
                }
            }
        }
    }
}
