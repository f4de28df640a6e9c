/*
 * Tracks collection of hidden objects. Activating loads the hidden object prefab for the loaded
 * level's theme, hands it to the hidden object controller and subscribes to its collection events.
 * Each event stores the collected count as progress and reports it, and reaching the target count
 * completes the objective, which unsubscribes and notifies the controller. Texts show the target
 * and, optionally, the collected count taken from the controller.
 */
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

namespace LevelObjectives {
	public class HiddenObjectObjInstance : LevelObjectiveInstance
	{
		private int m_objectiveTargetCount;

		/// <summary>
		/// Count from the most recent collection event; it starts at zero.
		/// </summary>
		private int m_objectCurrentValue;

		private List<LevelObjectiveDefinition.IntroCameraInfo> m_introCamerasList = new List<LevelObjectiveDefinition.IntroCameraInfo>();

		public new HiddenObjectObjDef Definition
		{
			get
			{
				return (HiddenObjectObjDef)base.Definition;
			}
		}

		public override int CurrentProgress
		{
			get
			{
				return m_objectCurrentValue;
			}
		}

		public override int TargetProgress
		{
			get
			{
				return Definition.TargetCount;
			}
		}

		public HiddenObjectObjInstance(HiddenObjectObjDef def) : base(def)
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
			List<LevelObjectiveDefinition.IntroCameraInfo> list = new List<LevelObjectiveDefinition.IntroCameraInfo>();
			list.Add(SelectIntroCameraInfo());
			return list;
		}

		private string ReplacePlaceholders(string source)
		{
			// With both tokens, {0} is the controller's collected count and {1} the target, so
			// collecting 2 of 5 fills in 2 and 5.
			if (source.Contains("{1}"))
			{
				return string.Format(source, SingletonMonoBehaviour<HiddenObjectController>.Instance.ObjectsCollected, Definition.TargetCount);
			}
			// With only {0}, the text shows just the target count.
			if (source.Contains("{0}"))
			{
				return string.Format(source, Definition.TargetCount);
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

		protected override void OnActivated()
		{
			// The level's theme context is passed so the prefab is loaded for the current level's
			// theme.
			GameObject gameObject = ResMan.Instance.LoadObjectWithContext<GameObject>(SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel.ThemeContext, Definition.HiddenObjectPath);
			if (gameObject == null)
			{
				Debug.LogError(string.Format("Hidden object at: {0} failed to load", Definition.HiddenObjectPath));
			}
			// The result is handed over even when loading failed, so the controller then receives
			// null.
			SingletonMonoBehaviour<HiddenObjectController>.Instance.HiddenObject = gameObject;
			SingletonMonoBehaviour<HiddenObjectController>.Instance.CollectedHiddenObject += PlayerCollectedHiddenObject;
		}

		protected override void OnDeactivated()
		{
			SingletonMonoBehaviour<HiddenObjectController>.Instance.CollectedHiddenObject -= PlayerCollectedHiddenObject;
		}

		private void PlayerCollectedHiddenObject(int hiddenObjectCollected)
		{
			// The event carries the running total, so the stored value is replaced rather than
			// added to.
			m_objectCurrentValue = hiddenObjectCollected;
			if (hiddenObjectCollected < Definition.TargetCount)
			{
				ReportProgressChanged(false);
			}
			else if (hiddenObjectCollected >= Definition.TargetCount)
			{
				ReportProgressChanged(false);
				// Counts above the target also complete. Completion deactivates the objective and
				// removes this handler.
				CompleteObjective();
			}
		}

		protected override void OnCompleted()
		{
			// Completion is also passed on to the hidden object controller.
			SingletonMonoBehaviour<HiddenObjectController>.Instance.CompletedObjective();
		}

		protected override void OnRevealed()
		{
		}
	}
}
