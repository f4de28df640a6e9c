/*
 * Base runtime objective with a small lifecycle. An instance starts Uninitialised, becomes Ready
 * after loading saved state (or none), and moves between Ready and Active through
 * ActivateObjective and DeactivateObjective. These call the subclass hooks that subscribe to and
 * unsubscribe from game events. Subclasses call ReportProgressChanged and CompleteObjective, which
 * reveal a hidden bonus objective first and pass the news to the IDelegate; the delegate must be
 * set before any of them run. Saved state is a dictionary of version, completion and hidden flags,
 * plus optional subclass progress.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace LevelObjectives {
	public abstract class LevelObjectiveInstance : Objectives.ObjectiveInstance
	{
		/// <summary>
		/// Receives reveal, progress and completion notices. The bool argument carries the legacy
		/// flag given to CompleteObjective or ReportProgressChanged.
		/// </summary>
		public interface IDelegate
		{
			void OnComplete(LevelObjectiveInstance objective, bool hidden);

			void OnReveal(LevelObjectiveInstance objective);

			void OnProgressChanged(LevelObjectiveInstance objective, bool hidden);
		}

		public enum eState
		{
			Uninitialised = 0,
			Ready = 1,
			Active = 2
		}

		/// <summary>
		/// Progress text tokens: a text holding both shows the current value as {0} out of the
		/// target as {1}; a text holding only the target token shows the target as {0}.
		/// </summary>
		protected const string CUR_VALUE_VAR = "{1}";
		protected const string MAX_VALUE_VAR = "{0}";

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private eState m_state;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool m_isComplete;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool m_hidden;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IDelegate m_delegate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private BaseObjectiveReward m_rewardIfComplete;

		private BaseObjectiveReward[] m_rewardList;

		public eState State
		{
			get
			{
				return m_state;
			}
		}

		public bool IsComplete
		{
			get
			{
				return m_isComplete;
			}
		}

		public bool IsHidden
		{
			get
			{
				return m_hidden;
			}
			protected set
			{
				m_hidden = value;
			}
		}

		public IDelegate Delegate
		{
			get
			{
				return m_delegate;
			}
			set
			{
				m_delegate = value;
			}
		}

		public new LevelObjectiveDefinition Definition
		{
			get
			{
				return (LevelObjectiveDefinition)base.Definition;
			}
		}

		public BaseObjectiveReward[] RewardList
		{
			get
			{
				return m_rewardList;
			}
			set
			{
				// Setting null clears the list. Otherwise each entry is cloned with
				// Object.Instantiate and the clone is prepared, so the instance holds its own
				// reward copies.
				if (value == null)
				{
					m_rewardList = null;
				}
				else
				{
					m_rewardList = new BaseObjectiveReward[value.Length];
					for (int i = 0; i < value.Length; i++)
					{
						m_rewardList[i] = Object.Instantiate(value[i]);
						m_rewardList[i].PrepareReward();
					}
				}
			}
		}

		protected LevelObjectiveInstance(LevelObjectiveDefinition def) : base(def)
		{
			// Bonus objectives start hidden; saved state can later override this.
			IsHidden = Definition.IsBonusObjective;
		}

		public abstract string GetDisplayName();

		public abstract string GetDisplayNameProgress();

		protected abstract void OnActivated();

		protected abstract void OnDeactivated();

		protected abstract void OnCompleted();

		protected abstract void OnRevealed();

		public abstract int CurrentProgress
		{
			get;
		}

		public abstract int TargetProgress
		{
			get;
		}

		public bool LoadFromJsonObj(object saveDataObj)
		{
			// Loading is only allowed once, from the Uninitialised state.
			if (State != eState.Uninitialised)
			{
				UnityEngine.Debug.LogError("Cannot load when already loaded.");
				return false;
			}
			// No save data means a fresh objective: it becomes Ready with default flags.
			if (saveDataObj == null)
			{
				m_state = eState.Ready;
				return true;
			}
			Dictionary<string, object> dictionary = (Dictionary<string, object>)saveDataObj;
			// Numbers arrive as long, which is why both version values are cast from long.
			long num = (long)dictionary["version"];
			m_isComplete = (bool)dictionary["isComplete"];
			IsHidden = (bool)dictionary["isHidden"];
			// Custom progress is passed on only when both keys exist and the payload is a
			// dictionary; otherwise it is skipped without a log.
			if (dictionary.ContainsKey("progressVersion") && dictionary.ContainsKey("customProgress"))
			{
				int version = (int)(long)dictionary["progressVersion"];
				object obj = dictionary["customProgress"];
				Dictionary<string, object> dictionary2 = obj as Dictionary<string, object>;
				if (dictionary2 != null)
				{
					LoadProgressFromJsonObj(version, dictionary2);
				}
			}
			m_state = eState.Ready;
			return true;
		}

		public object SaveToJsonObj()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("version", 1);
			dictionary.Add("isComplete", IsComplete);
			dictionary.Add("isHidden", IsHidden);
			int version;
			// Progress keys are written only when the subclass returns data, matching the check on
			// load.
			object obj = SaveProgressToJsonObj(out version);
			if (obj != null)
			{
				dictionary.Add("progressVersion", version);
				dictionary.Add("customProgress", obj);
			}
			return dictionary;
		}

		protected virtual void LoadProgressFromJsonObj(int version, Dictionary<string, object> jsonDict)
		{
		}

		protected virtual Dictionary<string, object> SaveProgressToJsonObj(out int version)
		{
			// Returning null tells SaveToJsonObj to leave out the progress keys.
			version = -1;
			return null;
		}

		public void ActivateObjective()
		{
			if (State == eState.Ready)
			{
				m_state = eState.Active;
			}
			else
			{
				// OnActivated still runs after this log, so the subclass subscribes whatever the
				// state.
				UnityEngine.Debug.LogError(string.Format("Level objective {0} cannot be activated because it is in the wrong state {1}", Definition.name, State), Definition);
			}
			OnActivated();
		}

		public void DeactivateObjective()
		{
			if (State == eState.Active)
			{
				m_state = eState.Ready;
			}
			else
			{
				// As with activation, OnDeactivated runs in both branches.
				UnityEngine.Debug.LogError(string.Format("Level objective {0} cannot be deactivated because it is in the wrong state {1}", Definition.name, State), Definition);
			}
			OnDeactivated();
		}

		public void RevealBonusObjective()
		{
			// Revealing happens once; later calls do nothing.
			if (IsHidden)
			{
				IsHidden = false;
				OnRevealed();
				Delegate.OnReveal(this);
			}
		}

		public void CompleteObjective(bool wasLegacy = false)
		{
			if (IsHidden)
			{
				RevealBonusObjective();
			}
			// The flag is set before deactivating, so OnDeactivated, OnCompleted and the delegate
			// all see a complete objective.
			m_isComplete = true;
			if (State == eState.Active)
			{
				// This runs OnDeactivated, which in the shown subclasses removes the event
				// handlers, so completion is not triggered again.
				DeactivateObjective();
			}
			OnCompleted();
			Delegate.OnComplete(this, wasLegacy);
		}

		protected void ReportProgressChanged(bool isLegacy = false)
		{
			// Non-legacy progress reveals a hidden bonus objective before the delegate hears of
			// it.
			if (!isLegacy && IsHidden)
			{
				RevealBonusObjective();
			}
			Delegate.OnProgressChanged(this, isLegacy);
		}

		/// <summary>
		/// Reports the objective to the delegate again, so its message is shown once more.
		/// </summary>
		public void QueueBonusMessageUpdate()
		{
			Delegate.OnProgressChanged(this, false);
		}

		public virtual IList<LevelObjectiveDefinition.IntroCameraInfo> GetIntroCameras()
		{
			// Returns the whole definition list; the shown subclasses override this to return one
			// shuffled camera per call.
			return Definition.IntroCameras;
		}

		public string GetFormattedAutomatic()
		{
			// The progress text is chosen once the objective is complete or has any progress. For
			// objectives whose progress is 0 or 1, that means only after completion.
			if (IsComplete || CurrentProgress > 0)
			{
				return GetDisplayNameProgress();
			}
			return GetDisplayName();
		}

		public override string ToString()
		{
			return string.Format("[Level Objective {0}]", Definition.name);
		}

		public virtual void Update()
		{
		}
	}
}
