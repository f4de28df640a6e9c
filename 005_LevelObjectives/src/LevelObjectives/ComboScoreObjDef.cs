/*
 * Objective asset holding combo score targets indexed by player XP level. It creates the matching
 * instance, and its validation needs at least one target plus both the display name key and the
 * progress name key.
 */
using UnityEngine;

namespace LevelObjectives {
	[CreateAssetMenu(fileName="Combo Score.objective.asset", menuName="Objectives/Combo Score")]
	public class ComboScoreObjDef : LevelObjectiveDefinition
	{
		public int[] TargetScore;

		public override Objectives.ObjectiveInstance CreateInstance()
		{
			return new ComboScoreObjInstance(this);
		}

		public override void RunValidation()
		{
			base.RunValidation();
			if (TargetScore.Length <= 0)
			{
				throw new ValidationException("at least one score target required", this, null);
			}
			if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(DisplayNameProgress))
			{
				throw new ValidationException("Objective names are required", this, null);
			}
		}
	}
}
