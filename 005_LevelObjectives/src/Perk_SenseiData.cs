/*
 * Perk data that adds one text field, TrickText, to the base.
 */
using UnityEngine;

public class Perk_SenseiData : PerkDataBase
{
    public string TrickText;
}
