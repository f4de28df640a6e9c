using SelnoRelClient.Store.Core;

/// <summary>
/// This acts purely as a marker to determine what type of store package is being used.
/// </summary>
public class CardPackRewardPackageBase : StoreRewardPackage
{
}
