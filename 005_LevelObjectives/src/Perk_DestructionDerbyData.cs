/*
 * Carries the base score that Perk_DestructionDerby adds its bonus to.
 */
using UnityEngine;

public class Perk_DestructionDerbyData : PerkDataBase
{
    public int baseScore;
}
