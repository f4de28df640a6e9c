/*
 * Objective asset naming the tricks that one combo must include. Validation copies the trick count
 * into the hidden TargetCount, then rejects an empty list or missing display name keys.
 */
using UnityEngine;

namespace LevelObjectives {
	[CreateAssetMenu(fileName="Combo Trick.objective.asset", menuName="Objectives/Combo Trick")]
	public class ComboTrickObjDef : LevelObjectiveDefinition
	{
		[UILocalisation]
		public string[] TrickNames;

		[HideInInspector]
		public int TargetCount = 1;

		public override Objectives.ObjectiveInstance CreateInstance()
		{
			return new ComboTrickObjInstance(this);
		}

		public override void RunValidation()
		{
			base.RunValidation();
			// TargetCount is only refreshed here, so it matches TrickNames as of the last
			// validation.
			TargetCount = TrickNames.Length;
			if (TrickNames.Length == 0)
			{
				throw new ValidationException("trick list cannot be empty", this, null);
			}
			if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(DisplayNameProgress))
			{
				throw new ValidationException("Objective names are required", this, null);
			}
		}
	}
}
