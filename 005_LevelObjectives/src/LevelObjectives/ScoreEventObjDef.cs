/*
 * Defines a scriptable objective asset that counts named score events, and the runtime instance
 * that tracks it. The definition holds the event name and the number of occurrences needed,
 * validates both, and builds the instance through CreateInstance. While active, the instance
 * listens to the static ScoreEventTrigger.OnScoreEvent and counts events whose name equals
 * TrickName. It reports each increment and completes once the count reaches TargetCount. Display
 * strings are localised and then filled with the current count and the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Score Event", fileName = "Score Event.objective.asset")]
    public class ScoreEventObjDef : LevelObjectiveDefinition
    {
        [UILocalisation]
        public string TrickName;
        public int TargetCount = 1;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new ScoreEventObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

            if (string.IsNullOrEmpty(TrickName))
            {
                throw new ValidationException("No trick for scoring event defined", this);
            }

            if (TargetCount <= 0)
            {
                throw new ValidationException("Target count must be more than 0", this);
            }

            if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(DisplayNameProgress))
            {
                throw new ValidationException("Display name not defined", this);
            }
        }
    }

    public class ScoreEventObjInstance : LevelObjectiveInstance
    {
        private int mCurrentProgress;
        /// <summary>
        /// Position in mShuffledIntroCameraInfos of the camera handed out last; it starts at 0 and
        /// is advanced before each read.
        /// </summary>
        private int mNextCameraIndex;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        // Constructor
        public ScoreEventObjInstance(ScoreEventObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            // The copy is shuffled so each instance walks the intro cameras in its own random
            // order, without reordering the definition's list.
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public ScoreEventObjDef Definition
        {
            get { return (ScoreEventObjDef) base.Definition; }
        }

        public override int CurrentProgress
        {
            get { return mCurrentProgress; }
        }

        public override int TargetProgress
        {
            get { return Definition.TargetCount; }
        }

        /// <summary>
        /// The index is advanced before reading, so with three shuffled cameras the calls return
        /// elements 1, 2, then wrap to 0; with a single camera every call returns element 0.
        /// </summary>
        private LevelObjectiveDefinition.IntroCameraInfo NextIntroCameraInCycle()
        {
            ++mNextCameraIndex;
            if (mNextCameraIndex >= mShuffledIntroCameraInfos.Count)
            {
                mNextCameraIndex = 0;
            }

            return mShuffledIntroCameraInfos[mNextCameraIndex];
        }

        public override IList<LevelObjectiveDefinition.IntroCameraInfo> GetIntroCameras()
        {
            List<LevelObjectiveDefinition.IntroCameraInfo> introCamInfos =
                new List<LevelObjectiveDefinition.IntroCameraInfo>();
            introCamInfos.Add(NextIntroCameraInCycle());
            return introCamInfos;
        }

        protected override void OnActivated()
        {
            mCurrentProgress = 0;
            // Progress restarts at 0 on every activation, and OnDeactivated removes the same
            // handler, so a deactivated instance stops counting.
            ScoreEventTrigger.OnScoreEvent += TrackScoreEvent;
        }

        protected override void OnDeactivated()
        {
            ScoreEventTrigger.OnScoreEvent -= TrackScoreEvent;
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        private void TrackScoreEvent(string eventName)
        {
            // Only exact, case-sensitive name matches count; every other score event is ignored.
            if (eventName == Definition.TrickName)
            {
                ++mCurrentProgress;
                ReportProgressChanged();

                // Uses >=, so with TargetCount 3 the third matching event completes the objective;
                // progress is reported first, so listeners see the final count.
                if (mCurrentProgress >= Definition.TargetCount)
                {
                    CompleteObjective();
                }
            }
        }

        /// <summary>
        /// Fills the localised text with progress values. When it holds both the current and
        /// maximum tokens, argument 0 is the current count and argument 1 the target, e.g. 2 and 5.
        /// With only the maximum token, argument 0 is the target; otherwise the text is returned
        /// unchanged.
        /// </summary>
        private string FormatStringForProgressNoThrow(string str)
        {
            try
            {
                if (str.Contains(CUR_VALUE_VAR) && str.Contains(MAX_VALUE_VAR))
                {
                    return string.Format(str, mCurrentProgress, Definition.TargetCount);
                }

                if (str.Contains(MAX_VALUE_VAR))
                {
                    return string.Format(str, Definition.TargetCount);
                }

                return str;
            }
            catch (FormatException)
            {
                // A malformed format string is logged against the definition asset and shown as
                // empty text, so the exception never reaches the caller.
                Debug.LogError(String.Format("Error formatting objective string \"{0}\" in objective {1}", str,
                    Definition.name), Definition);
                // If we ever hit this state, default back to something that doesn't throw
                return "";
            }
        }

        /// <summary>
        /// Both display methods share the same formatting, so either localised string may use
        /// either token.
        /// </summary>
        public override string GetDisplayName()
        {
            return FormatStringForProgressNoThrow(LocalisationManager.Instance.GetLocalisation(Definition.DisplayName));
        }

        public override string GetDisplayNameProgress()
        {
            return
                FormatStringForProgressNoThrow(
                    LocalisationManager.Instance.GetLocalisation(Definition.DisplayNameProgress));
        }
    }
}
