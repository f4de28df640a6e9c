// Stand-in for the game-server client's receipt check; the stand-in server refuses every receipt, as billing answers unpaid.
namespace SelnoRelClient.SimpleIAP.SimpleVerification
{
    public class VerifyGooglePlayReceipt : SelnoRelRequest
    {
        public string ReceiptPayload;

        public VerifyGooglePlayReceipt(string receiptPayload)
        {
            ReceiptPayload = receiptPayload;
        }

        public IAPPurchaseVerificationResponse IAPVerificationResponse
        {
            get { return selnorelResponse as IAPPurchaseVerificationResponse; }
        }
    }
}
