/*
 * Declares a sparks pickup type with nothing added to FFPickupDefinition.
 */
using UnityEngine;

using BrivaRo.PickupManager;

public class SparksPickup : FFPickupDefinition {}
