/*
 * A pickup definition type that adds nothing to FFPickupDefinition.
 */
using UnityEngine;
using BrivaRo.PickupManager;

public class TimeExtendedPickup : FFPickupDefinition {
}
