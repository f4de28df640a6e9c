/*
 * Base for perk assets: by default no multiplier and no score bonus; subclasses define triggering
 * and stopping.
 */
using SelnoRelClient.Store.Core;
using UnityEngine;

public abstract class PerkBase : ScriptableObject
{
    public virtual float GetMultiplier()
    {
        return 0f;
    }

    public virtual int GetScoreBonus()
    {
        return 0;
    }

    public abstract bool TriggerPerk(PerkDataBase data);

    public abstract void StopPerk();
}
