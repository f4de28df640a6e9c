// Stand-in for Unity IAP's PurchaseProcessingResult: whether the game has finished with a purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
