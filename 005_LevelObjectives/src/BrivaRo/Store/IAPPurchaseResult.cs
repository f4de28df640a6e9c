namespace BrivaRo.Store
{
    public class IAPPurchaseResult
    {
        public bool Success;

        /// <summary>
        /// Empty string if success, otherwise holds the error.
        /// </summary>
        public string Error;          //Empty string if success, otherwise contains error
        public int StoreItemId;

        public string PlatformSpecificId;
        public string CurrencyCode;
        public decimal LocalPrice;
        public string Receipt;
    }
}
