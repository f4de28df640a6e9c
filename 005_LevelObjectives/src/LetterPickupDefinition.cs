/*
 * Marks letter pickups as their own pickup definition type, adding no members.
 */
using BrivaRo.PickupManager;

public class LetterPickupDefinition : FFPickupDefinition
{
}
