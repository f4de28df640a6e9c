// Stand-in for Unity IAP's UnityPurchasing: loads the configured products into the stand-in store and reports it ready.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                StoreController.Print("initialize failed: no products");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StoreController controller = new StoreController(listener, builder.products);
            StandardPurchasingModule.Initialized(controller);
            StoreController.Print("initialized with " + builder.products.Count + " products");
            listener.OnInitialized(controller, controller);
        }
    }
}
