/*
 * Objective asset for a run of score stages passed in order, each with its own name and
 * per-XP-level thresholds. It creates the matching instance. Validation needs at least one stage,
 * both display name keys and one stage name per stage.
 */
using System;
using UnityEngine;

namespace LevelObjectives {
	[CreateAssetMenu(fileName="Consecutive Score.objective.asset", menuName="Objectives/Consecutive Score")]
	public class ConsecutiveScoreObjDef : LevelObjectiveDefinition
	{
		[Serializable]
		public class ScoreStages
		{
			[SerializeField]
			public long[] Stage;
		}

		public ScoreStages[] TargetScores;

		/// <summary>
		/// Matched to TargetScores by index.
		/// </summary>
		public string[] StageNames;

		[NonSerialized]
		public int Stage;

		public override Objectives.ObjectiveInstance CreateInstance()
		{
			return new ConsecutiveScoreObjInstance(this);
		}

		public override void RunValidation()
		{
			if (TargetScores == null || TargetScores.Length <= 0)
			{
				throw new ValidationException("at least one score target required", this, null);
			}
			if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(DisplayNameProgress))
			{
				throw new ValidationException("Objective names are required", this, null);
			}
			if (StageNames.Length != TargetScores.Length)
			{
				throw new ValidationException("Number of stage names must match number of target scores", this, null);
			}
		}
	}
}
