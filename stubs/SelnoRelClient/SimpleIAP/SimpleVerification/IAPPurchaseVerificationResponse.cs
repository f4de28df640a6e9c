// Stand-in for the game-server client's accepted receipt: the store item it paid for.
namespace SelnoRelClient.SimpleIAP.SimpleVerification
{
    public class IAPPurchaseVerificationResponse : SelnoRelResponse
    {
        public int StoreItemId;
    }
}
