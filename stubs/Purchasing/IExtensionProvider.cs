// Stand-in for Unity IAP's IExtensionProvider: a store's own extra calls.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
