// Stand-in for Unity IAP's store controller: every purchase is declined and restore finds nothing; prints each call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    internal sealed class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener m_Listener;
        readonly ProductCollection m_Products;
        readonly AppleExtensions m_AppleExtensions = new AppleExtensions();
        int m_Transactions;

        internal StoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            m_Listener = listener;
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in definitions)
            {
                // Same fixed price for every product; Unity IAP loads prices from the store.
                products.Add(new Product(definition, new ProductMetadata("$0.99", "USD", 0.99m)));
            }
            m_Products = new ProductCollection(products.ToArray());
        }

        public ProductCollection products
        {
            get { return m_Products; }
        }

        /// <summary>The stand-in takes no payment, so the purchase ends declined.</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null || m_Products.WithID(product.definition.id) != product)
            {
                Print("purchase failed: unknown product");
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            Print("purchase " + product.definition.id + ": payment declined");
            m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Only prints; Unity IAP finishes the pending transaction with the store.
            Print("confirm " + (product != null ? product.definition.id : "null"));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (m_AppleExtensions is T)
            {
                return (T)(object)m_AppleExtensions;
            }
            return default(T);
        }

        internal PurchaseProcessingResult CompletePurchase(string productId)
        {
            Product product = m_Products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("No product " + productId);
            }
            m_Transactions++;
            string transactionId = StandardPurchasingModule.kStoreName + "-" + m_Transactions;
            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                { "productId", product.definition.storeSpecificId },
                { "orderId", transactionId }
            };
            Dictionary<string, object> receipt = new Dictionary<string, object>
            {
                { "Store", StandardPurchasingModule.kStoreName },
                { "TransactionID", transactionId },
                { "Payload", global::MiniJSON.Json.Serialize(payload) }
            };
            product.SetReceipt(transactionId, global::MiniJSON.Json.Serialize(receipt));
            Print("purchase " + productId + ": completed by a test (" + transactionId + ")");
            return m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        internal static void Print(string message)
        {
            Console.WriteLine("[Purchasing] " + message);
        }

        sealed class AppleExtensions : IAppleExtensions
        {
            public void RestoreTransactions(Action<bool> callback)
            {
                // Succeeds at once with nothing; Apple's restore replays past purchases.
                Print("restore: nothing to restore");
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
