/*
 * Store reward package type that adds nothing to StoreRewardPackage.
 */
using UnityEngine;
using SelnoRelClient;
using SelnoRelClient.Store.Core;

public class SingleCardRewardPackageBase : StoreRewardPackage
{
}
