/*
 * Tracks a combo-score goal. While active it listens for finalised combos and completes when one
 * combo's score meets the target chosen by the player's XP level at start. Unlike the multiplier
 * variant, TargetProgress reports that score target while CurrentProgress stays 0 or 1. Display
 * and progress texts are localised and, when they contain {0}, filled with the same target. Intro
 * cameras are shuffled once and handed out one per call.
 */
using System;
using System.Collections.Generic;

namespace LevelObjectives {
	public class ComboScoreObjInstance : XPLevelBasedObjective
	{
		private int m_objectiveTargetCount;

		private List<LevelObjectiveDefinition.IntroCameraInfo> m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>();

		public new ComboScoreObjDef Definition
		{
			get
			{
				return (ComboScoreObjDef)base.Definition;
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
				// The XP level at start picks the entry; a level past the end uses the last
				// target.
				int num = SelectValidObjectiveIndex(Definition.TargetScore, PlayerXPLevelAtStart);
				return Definition.TargetScore[num];
			}
		}

		public ComboScoreObjInstance(ComboScoreObjDef def) : base(def)
		{
			m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
			Random_Shuffle.Shuffle(m_introCamerasList);
		}

		/// <summary>
		/// Rotates through cameras starting at index 1 and wraps after the last entry.
		/// </summary>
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
			List<LevelObjectiveDefinition.IntroCameraInfo> list = new List<LevelObjectiveDefinition.IntroCameraInfo>();
			list.Add(SelectIntroCameraInfo());
			return list;
		}

		protected override void OnActivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseCombo += PlayerFinalisedCombo;
		}

		protected override void OnDeactivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseCombo -= PlayerFinalisedCombo;
		}

		protected override void OnCompleted()
		{
		}

		protected override void OnRevealed()
		{
		}

		private void PlayerFinalisedCombo(int comboMultiplier, int comboScore)
		{
			int index = SelectValidObjectiveIndex(Definition.TargetScore, PlayerXPLevelAtStart);
			// Only a single combo's score counts; scores from separate combos are not added
			// together here.
			if (comboScore >= Definition.TargetScore[index])
			{
				ReportProgressChanged(false);
				CompleteObjective(false);
			}
		}

		private int SelectValidObjectiveIndex(Array a, int currentLevel)
		{
			if (currentLevel >= a.Length)
			{
				return a.Length - 1;
			}
			if (currentLevel < a.Length)
			{
				return currentLevel;
			}
			return 0;
		}

		private string ReplacePlaceholders(string source)
		{
			// Texts without {0} are returned unchanged, so they never pass through string.Format.
			if (source.Contains("{0}"))
			{
				// With targets 500 and 1000 and an XP level of 3, the index clamps to 1, so {0}
				// becomes 1000.
				int index = SelectValidObjectiveIndex(Definition.TargetScore, PlayerXPLevelAtStart);
				return string.Format(source, Definition.TargetScore[index]);
			}
			return source;
		}

		public override string GetDisplayName()
		{
			string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayName);
			return ReplacePlaceholders(localisation);
		}

		public override string GetDisplayNameProgress()
		{
			string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayNameProgress);
			return ReplacePlaceholders(localisation);
		}
	}
}
