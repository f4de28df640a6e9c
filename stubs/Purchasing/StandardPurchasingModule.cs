// Stand-in for Unity IAP's StandardPurchasingModule: the billing stand-in, which answers unpaid; only a test's own call completes a purchase.
using System;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        internal const string kStoreName = "StandIn";

        static StandardPurchasingModule s_Instance;
        static StoreController s_Controller;

        static StandardPurchasingModule()
        {
            Engine.OnReset += () => s_Controller = null;
        }

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new StandardPurchasingModule();
            }
            return s_Instance;
        }

        internal static void Initialized(StoreController controller)
        {
            s_Controller = controller;
        }

        /// <summary>
        /// For tests only: the store reports a paid purchase of the product to the listener, with a
        /// receipt. Nothing in the game, the stand-ins or the host calls it.
        /// </summary>
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            if (s_Controller == null)
            {
                throw new InvalidOperationException("UnityPurchasing.Initialize has not run.");
            }
            return s_Controller.CompletePurchase(productId);
        }
    }
}
