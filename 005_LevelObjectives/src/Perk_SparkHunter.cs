/*
 * Perk that never reports a successful trigger but always supplies a flat score bonus, 1 by
 * default.
 */
using UnityEngine;

public class Perk_SparkHunter : PerkBase
{
	public override bool TriggerPerk(PerkDataBase a)
	{
		return false;
	}

	public override int GetScoreBonus()
	{
		return this._scoreBonus;
	}

	public override void StopPerk()
	{
	}

	[SerializeField]
	private int _scoreBonus = 1;
}
