/*
 * Perk whose multiplier is its speed boost, 0.2 by default, only between TriggerPerk and StopPerk.
 * At any other time it falls back to the base multiplier.
 */
using UnityEngine;

public class Perk_TwoWheels : PerkBase
{
	public override bool TriggerPerk(PerkDataBase a)
	{
		if (!this._isActive)
		{
			this._isActive = true;
		}
		return true;
	}

	public override void StopPerk()
	{
		if (this._isActive)
		{
			this._isActive = false;
		}
	}

	public override float GetMultiplier()
	{
		if (this._isActive)
		{
			return this._speedBoost;
		}
		return base.GetMultiplier();
	}

	private bool _isActive;

	[SerializeField]
	private float _speedBoost = 0.2f;
}
