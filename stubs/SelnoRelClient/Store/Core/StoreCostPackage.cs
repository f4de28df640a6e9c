// Stand-in for the game-server client's store cost: what an item costs, in one currency.
namespace SelnoRelClient.Store.Core
{
    public abstract class StoreCostPackage
    {
        /// <summary>Masks the amounts again with a fresh key; the amounts read the same.</summary>
        public virtual void Encrypt()
        {
        }
    }
}
