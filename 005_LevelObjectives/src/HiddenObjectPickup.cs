/*
 * Pickup asset whose OnPickup runs the base pickup handling, then adds one to
 * HiddenObjectController's collected count.
 */
using UnityEngine;
using BrivaRo.PickupManager;
using Competitions;
using LevelObjectives;

[CreateAssetMenu(menuName = "Pickups/Hidden Object")]
public class HiddenObjectPickup : FFPickupDefinition
{
    public override void OnPickup(bool isPlayerPickup)
    {
        base.OnPickup(isPlayerPickup);

        HiddenObjectController.Instance.ObjectCollected();
    }

}
