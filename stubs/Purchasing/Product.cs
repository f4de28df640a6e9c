// Stand-in for Unity IAP's Product: a loaded product with its price and, once bought, its receipt.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Always true; Unity IAP gets it from the store.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }

        public string transactionID { get; private set; }

        public string receipt { get; private set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal void SetReceipt(string transactionID, string receipt)
        {
            this.transactionID = transactionID;
            this.receipt = receipt;
        }
    }
}
