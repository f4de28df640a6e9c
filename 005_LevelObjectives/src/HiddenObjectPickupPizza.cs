/*
 * Another hidden-object pickup asset type; its pickup handling is inherited unchanged.
 */
using UnityEngine;
using BrivaRo.PickupManager;

[CreateAssetMenu(menuName = "Pickups/Hidden Pizza")]
public class HiddenObjectPickupPizza : HiddenObjectPickup
{

    public override void OnPickup(bool isPlayerPickup)
    {
        base.OnPickup(isPlayerPickup);
    }

}
