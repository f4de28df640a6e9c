// Stand-in for Unity IAP's IStoreExtension: the base of a store's extra calls.
namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }
}
