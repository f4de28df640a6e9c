/*
 * Gives the inherited prefs number display the "Sparks" currency key.
 */
using UnityEngine;
using System;

[Obsolete("Use UICardCurrencyDisplay instead.")]
public class SparksComponent : UIPrefsNumberDisplay {
    protected override string CurrencyKey
    {
        get
        {
            return "Sparks";
        }
    }
}
