// Stand-in for the game-server client's store item names that the client builds itself.
namespace SelnoRelClient.Store.Core
{
    public static class StoreIDs
    {
        /// <summary>The bonus card item of a rarity: {0} is the rarity's name.</summary>
        public const string BUY_BONUS_CARD = "BuyBonusCard_{0}";

        public const string BUY_CARD_MULTIPLE = "BuyCardMultiple";
    }
}
