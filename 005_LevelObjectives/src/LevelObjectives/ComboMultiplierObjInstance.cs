/*
 * Tracks a single combo-multiplier goal. While active it listens for finalised combos and
 * completes once a combo's multiplier reaches the target chosen for the player's XP level at
 * start. Progress is all or nothing, so it reads 0 until complete and then 1 out of 1. The intro
 * cameras are copied and shuffled once, and each GetIntroCameras call hands back the next one in
 * that order. Completing deactivates the objective, which removes the combo handler.
 */
using System;
using System.Collections.Generic;

namespace LevelObjectives {
	public class ComboMultiplierObjInstance : XPLevelBasedObjective
	{
		private int m_objectiveTargetCount;

		private List<LevelObjectiveDefinition.IntroCameraInfo> m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>();

		public new ComboMultiplierObjDef Definition
		{
			get
			{
				return (ComboMultiplierObjDef)base.Definition;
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
				return 1;
			}
		}

		public ComboMultiplierObjInstance(ComboMultiplierObjDef def) : base(def)
		{
			m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
			Random_Shuffle.Shuffle(m_introCamerasList);
		}

		/// <summary>
		/// Advances before reading, so the first pick is index 1 and index 0 only comes up after
		/// wrapping. With 4 cameras the picks run 1, 2, 3, 0, 1, 2, 3, 0.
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

		public override string GetDisplayName()
		{
			int num = SelectValidObjectiveIndex(Definition.TargetMultiplier, PlayerXPLevelAtStart);
			return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayName), Definition.TargetMultiplier[num]);
		}

		public override string GetDisplayNameProgress()
		{
			// Both texts come from DisplayName, so the progress text shows the same target text.
			return GetDisplayName();
		}

		protected override void OnActivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseCombo += PlayerFinalisedCombo;
		}

		protected override void OnDeactivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseCombo -= PlayerFinalisedCombo;
		}

		private void PlayerFinalisedCombo(int comboMultiplier, int comboScore)
		{
			int index = SelectValidObjectiveIndex(Definition.TargetMultiplier, PlayerXPLevelAtStart);
			if (comboMultiplier >= Definition.TargetMultiplier[index])
			{
				// Progress is reported first, which reveals a hidden bonus objective.
				// CompleteObjective then deactivates the objective, unsubscribing this handler.
				ReportProgressChanged(false);
				CompleteObjective(false);
			}
		}

		private int SelectValidObjectiveIndex(Array a, int currentLevel)
		{
			// Clamps the XP level to the last target: with three targets, level 1 picks index 1
			// and level 7 picks index 2.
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

		protected override void OnCompleted()
		{
		}

		protected override void OnRevealed()
		{
		}
	}
}
