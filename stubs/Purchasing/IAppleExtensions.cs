// Stand-in for Unity IAP's IAppleExtensions: the App Store's restore call.
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
