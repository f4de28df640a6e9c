/*
 * Hidden-object pickup variant with its own asset menu entry. Its OnPickup only defers to
 * HiddenObjectPickup.
 */
using UnityEngine;
using BrivaRo.PickupManager;
using Competitions;
using LevelObjectives;

[CreateAssetMenu(menuName = "Pickups/Hidden Bottlecap")]
public class HiddenObjectPickupBottlecap : HiddenObjectPickup
{

    public override void OnPickup(bool isPlayerPickup)
    {
        base.OnPickup(isPlayerPickup);
    }

}
