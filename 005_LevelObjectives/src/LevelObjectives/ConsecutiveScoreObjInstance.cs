/*
 * Tracks a chain of score stages. While active it checks each score increment against the current
 * stage's threshold for the player's XP level at start, moving on through the stages and
 * completing when the last is passed. The shared stage index drives both the checks and the texts,
 * which show the current stage's threshold and name. Progress reads 0 until complete, then 1, and
 * intro cameras are shuffled once and handed out in turn.
 */
using System;
using System.Collections.Generic;

namespace LevelObjectives {
	public class ConsecutiveScoreObjInstance : XPLevelBasedObjective
	{
		private int m_objectiveTargetCount;

		/// <summary>
		/// Index of the stage being worked on. It only increments while a later stage exists, so it
		/// stays at most the last stage index.
		/// </summary>
		private int targetCurrentLevel;

		private List<LevelObjectiveDefinition.IntroCameraInfo> m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>();

		public new ConsecutiveScoreObjDef Definition
		{
			get
			{
				return (ConsecutiveScoreObjDef)base.Definition;
			}
		}

		public override int CurrentProgress
		{
			get
			{
				return (!base.IsComplete) ? 0 : 1;
			}
		}

		public override int TargetProgress
		{
			get
			{
				SelectValidObjectiveIndex(PlayerXPLevelAtStart);
				return CurrentProgress;
			}
		}

		public ConsecutiveScoreObjInstance(ConsecutiveScoreObjDef def) : base(def)
		{
			m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
			Random_Shuffle.Shuffle(m_introCamerasList);
		}

		private LevelObjectiveDefinition.IntroCameraInfo SelectIntroCameraInfo()
		{
			m_objectiveTargetCount++;
			if (m_objectiveTargetCount >= m_introCamerasList.Count)
			{
				m_objectiveTargetCount = 0;
			}
			return m_introCamerasList[m_objectiveTargetCount];
		}

		public override IList<LevelObjectiveDefinition.IntroCameraInfo> GetIntroCameras()
		{
			List<LevelObjectiveDefinition.IntroCameraInfo> introCameras = new List<LevelObjectiveDefinition.IntroCameraInfo>();
			introCameras.Add(SelectIntroCameraInfo());
			return introCameras;
		}

		protected override void OnActivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillIncrementScore += ReceiveScoreChanges;
		}

		protected override void OnDeactivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillIncrementScore -= ReceiveScoreChanges;
		}

		protected override void OnCompleted()
		{
		}

		protected override void OnRevealed()
		{
		}

		private void ReceiveScoreChanges(long total, long toAdd)
		{
			if (IsComplete)
			{
				return;
			}
			int i = 0;
			bool stageReached = false;
			bool lastStageReached = false;
			// The handler runs before the score is added, so the score being reached is the old
			// total plus the increment.
			long newTotal = total + toAdd;
			// One increment can clear several stages. With thresholds 100, 200, 300 and a new
			// total of 250, stages 0 and 1 pass, the index moves to 2, and stage 2 fails.
			for (i = targetCurrentLevel; i < Definition.TargetScores.GetLength(0); i++)
			{
				// The XP level is clamped to the stage's last threshold: level 5 with three
				// thresholds uses index 2.
				int index = Math.Min(PlayerXPLevelAtStart, Definition.TargetScores[i].Stage.Length - 1);
				if (newTotal >= Definition.TargetScores[i].Stage[index])
				{
					// Passing the last stage leaves the index in place and marks the objective to
					// complete.
					if (targetCurrentLevel + 1 >= Definition.TargetScores.GetLength(0))
					{
						stageReached = true;
						lastStageReached = true;
					}
					else
					{
						stageReached = true;
						targetCurrentLevel++;
					}
				}
			}
			if (stageReached || lastStageReached)
			{
				ReportProgressChanged(false);
			}
			if (lastStageReached)
			{
				CompleteObjective(false);
			}
		}

		private int SelectValidObjectiveIndex(int currentLevel)
		{
			if (currentLevel >= Definition.TargetScores[targetCurrentLevel].Stage.Length)
			{
				return Definition.TargetScores[targetCurrentLevel].Stage.Length - 1;
			}
			if (currentLevel < Definition.TargetScores[targetCurrentLevel].Stage.Length)
			{
				return currentLevel;
			}
			return 0;
		}

		private string ReplacePlaceholders(string source)
		{
			// Both tokens are needed. {0} is the current stage's threshold for the player's XP
			// level, and {1} is its name.
			if (source.Contains("{0}") && source.Contains("{1}"))
			{
				int index = SelectValidObjectiveIndex(PlayerXPLevelAtStart);
				return string.Format(source, Definition.TargetScores[targetCurrentLevel].Stage[index], Definition.StageNames[targetCurrentLevel]);
			}
			return source;
		}

		public override string GetDisplayName()
		{
			return ReplacePlaceholders(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayName));
		}

		public override string GetDisplayNameProgress()
		{
			return ReplacePlaceholders(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayNameProgress));
		}
	}
}
