// Stand-in for the game-server client's real-money cost: the app store product that pays for the item.
namespace SelnoRelClient.Store.Core
{
    public class InAppPurchaseCost : StoreCostPackage
    {
        public string ProductId;
    }
}
