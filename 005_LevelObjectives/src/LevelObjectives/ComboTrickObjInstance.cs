/*
 * Tracks a combo-tricks goal that does not scale with XP level. While active it receives the
 * tricks of each finalised combo and completes once a single combo contains every required trick
 * name. Progress reads 0 or 1, against a target equal to the trick count. Display texts are filled
 * with the localised short names of the required tricks, one format argument per trick, and intro
 * cameras are shuffled once and handed out in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LevelObjectives {
	public class ComboTrickObjInstance : LevelObjectiveInstance
	{
		private int m_objectiveTargetCount;

		private List<LevelObjectiveDefinition.IntroCameraInfo> m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>();

		public new ComboTrickObjDef Definition
		{
			get
			{
				return (ComboTrickObjDef)base.Definition;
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
				return Definition.TargetCount;
			}
		}

		public ComboTrickObjInstance(ComboTrickObjDef def) : base(def)
		{
			m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
			Random_Shuffle.Shuffle(m_introCamerasList);
		}

		/// <summary>
		/// The first pick is index 1; the picks then cycle through every shuffled camera.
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
			SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseComboTricks += PlayerFinalisedCombo;
		}

		protected override void OnDeactivated()
		{
			SingletonMonoBehaviour<ScoreController>.Instance.WillFinaliseComboTricks -= PlayerFinalisedCombo;
		}

		protected override void OnCompleted()
		{
		}

		protected override void OnRevealed()
		{
		}

		private void PlayerFinalisedCombo(List<TrickCardDefinition> tricksPerformed)
		{
			// Only the trick names matter, so the performed cards are reduced to their names
			// before comparing.
			string[] array = new string[tricksPerformed.Count];
			for (int i = 0; i < tricksPerformed.Count; i++)
			{
				array[i] = tricksPerformed[i].TrickData.TrickName;
			}
			// Except removes performed names from the required set, and nothing left means all are
			// covered, whatever the order, extra tricks or repeats. Required A and B against
			// performed B, C, A leaves nothing, so the objective completes.
			if (!Definition.TrickNames.Except(array).Any())
			{
				ReportProgressChanged(false);
				CompleteObjective(false);
			}
		}

		private string ReplaceTrickNames(string source)
		{
			if (source.Contains("{0}"))
			{
				// Each trick text key is resolved to its card, and the card's short text key is
				// localised, giving one argument per required trick in list order.
				string[] array = new string[Definition.TrickNames.Length];
				for (int i = 0; i < Definition.TrickNames.Length; i++)
				{
					string localizationStr = (SingletonMonoBehaviour<CardManager>.Instance.GetCardByTextKey(Definition.TrickNames[i]) as TrickCardDefinition).CardTextShort;
					array[i] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(localizationStr);
				}
				try
				{
					// The string array is passed as the format arguments, so {0} is the first
					// trick, {1} the second, and so on.
					return string.Format(source, array);
				}
				catch (FormatException ex)
				{
					DebugUtil.LogError("Issue with TrickNames format string: " + source + "\nException:" + ex, null);
					return source;
				}
			}
			return source;
		}

		public override string GetDisplayName()
		{
			string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayName);
			return ReplaceTrickNames(localisation);
		}

		public override string GetDisplayNameProgress()
		{
			string localisation = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(Definition.DisplayNameProgress);
			return ReplaceTrickNames(localisation);
		}
	}
}
