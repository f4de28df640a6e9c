/*
 * Defines an objective asset that is met once the score reaches a threshold chosen by the player's
 * XP level, plus its runtime instance. The instance inherits from XPLevelBasedObjective, which
 * captures the XP level at construction. That level picks an entry of TargetScores, both for the
 * completion check and for the displayed text. While active, the instance listens to
 * ScoreController's WillIncrementScore and completes on the first increment whose resulting score
 * meets the target. Progress is reported as 0 or 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Score Points", fileName = "Score Points.objective.asset")]
    public class ScorePointsObjDef : LevelObjectiveDefinition
    {
        /// <summary>
        /// One threshold per XP level, indexed from level 0; levels beyond the end of the array
        /// reuse the last entry.
        /// </summary>
        public long[] TargetScores;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new ScorePointsObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

            if (TargetScores.Length <= 0)
            {
                throw new ValidationException("Scores must have at least one value", this);
            }
        }
    }

    public class ScorePointsObjInstance : XPLevelBasedObjective
    {
        private int mNextCameraIndex;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        // Constructor
        public ScorePointsObjInstance(ScorePointsObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public ScorePointsObjDef Definition
        {
            get { return (ScorePointsObjDef) base.Definition; }
        }

        public override int CurrentProgress
        {
            // Progress is binary: 0 until complete, then 1, against a fixed target of 1.
            get { return IsComplete ? 1 : 0; }
        }

        public override int TargetProgress
        {
            get { return 1; }
        }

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
            ScoreController.Instance.WillIncrementScore += TrackScoreIncrement;
        }

        protected override void OnDeactivated()
        {
            ScoreController.Instance.WillIncrementScore -= TrackScoreIncrement;
        }

        protected override void OnCompleted()
        {
        }

        private void TrackScoreIncrement(long oldScore, long deltaScore)
        {
            // Current xp level starts at 0 so clamp the values
            int xpLevel = PlayerXPLevelAtStart;
            // With TargetScores {1000, 2500, 5000}, a player captured at level 1 needs 2500, and
            // one captured at level 7 needs 5000.
            int index = CircularClampIndex(Definition.TargetScores, xpLevel);
            long targetScore = Definition.TargetScores[index];

            // The sum is the score after the pending increment, so the objective completes on the
            // increment that reaches the target rather than on the one after it.
            if (oldScore + deltaScore >= targetScore)
            {
                MoonBugHelper.Log("ScorePoints objective complete: " + Definition.name, Definition);
                ReportProgressChanged();
                CompleteObjective();
            }
        }

        private int CircularClampIndex(Array array, int index)
        {
            // Indices at or past the end map to the last element, so an array shorter than the XP
            // level range still yields a threshold.
            if (index >= array.Length)
            {
                return array.Length - 1;
            }
            
            if (index < array.Length)
            {
                return index;
            }

            return 0;
        }
        
        protected override void OnRevealed()
        {
        }

        public override string GetDisplayName()
        {
            // Current xp level starts at 0 so clamp the values
            int xpLevel = PlayerXPLevelAtStart;
            int index = CircularClampIndex(Definition.TargetScores, xpLevel);
            
            // The selected threshold is substituted as argument 0 of the localised text;
            // GetDisplayNameProgress returns this same string.
            return string.Format(LocalisationManager.Instance.GetLocalisation(Definition.DisplayName),
                Definition.TargetScores[index]);
        }

        public override string GetDisplayNameProgress()
        {
            return GetDisplayName();
        }
    }
}
