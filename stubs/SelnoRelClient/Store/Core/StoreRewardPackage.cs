// Stand-in for the game-server client's store reward: what buying an item gives.
namespace SelnoRelClient.Store.Core
{
    public abstract class StoreRewardPackage
    {
        /// <summary>Masks the amounts again with a fresh key.</summary>
        public virtual void Encrypt()
        {
        }
    }
}
