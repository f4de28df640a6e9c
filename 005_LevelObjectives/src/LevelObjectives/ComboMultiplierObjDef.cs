/*
 * Objective asset holding combo multiplier targets indexed by player XP level. It creates the
 * matching instance and rejects lists with fewer than two targets.
 */
using UnityEngine;

namespace LevelObjectives {
	[CreateAssetMenu(fileName="Combo Multiplier.objective.asset", menuName="Objectives/Combo Multiplier")]
	public class ComboMultiplierObjDef : LevelObjectiveDefinition
	{
		public int[] TargetMultiplier;

		public override Objectives.ObjectiveInstance CreateInstance()
		{
			return new ComboMultiplierObjInstance(this);
		}

		public override void RunValidation()
		{
			base.RunValidation();
			if (TargetMultiplier.Length <= 1)
			{
				throw new ValidationException("more than one target required, for player level scaling", this, null);
			}
		}
	}
}
