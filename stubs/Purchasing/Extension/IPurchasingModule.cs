// Stand-in for Unity IAP's IPurchasingModule: a store that products can be bought from.
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
