/*
 * Defines an objective asset completed by performing the player's speed-up action a set number of
 * times, plus its runtime instance. While active, the instance listens to PlayerController's
 * CharacterActionCallback and counts each SpeedUp action. It reports progress after each one and
 * completes when the count reaches TargetCount. Display strings are localised and filled with the
 * count and the target; formatting errors are logged and replaced by empty text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Speed Up", fileName = "Speed Up.objective.asset")]
    public class SpeedUpObjDef : LevelObjectiveDefinition
    {
        /// <summary>
        /// Number of speed-up actions required; it is also returned as TargetProgress and used as
        /// the maximum in display strings.
        /// </summary>
        public int TargetCount = 1;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new SpeedUpObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

            if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(DisplayNameProgress))
            {
                throw new ValidationException("Display name not defined", this);
            }
        }
    }

    public class SpeedUpObjInstance : LevelObjectiveInstance
    {
        private int mCurrentProgress;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        private int mNextCameraIndex;

        // Constructor
        public SpeedUpObjInstance(SpeedUpObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            // Shuffling a copy gives this instance its own random intro-camera order, while the
            // definition's list stays as authored.
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public SpeedUpObjDef Definition
        {
            get { return (SpeedUpObjDef) base.Definition; }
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
        /// The index is advanced before use, so with four shuffled cameras successive calls yield
        /// elements 1, 2, 3, 0, 1.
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
            // Resetting here means a re-activated objective counts speed-ups from zero again.
            mCurrentProgress = 0;
            PlayerController.Instance.CharacterActionCallback += TrackPlayerActionForSpeedUpState;
        }

        protected override void OnDeactivated()
        {
            PlayerController.Instance.CharacterActionCallback -= TrackPlayerActionForSpeedUpState;
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        private void TrackPlayerActionForSpeedUpState(PlayerController.eAction playerAction)
        {
            // Every character action reaches this handler; all actions other than SpeedUp are
            // ignored.
            if (playerAction == PlayerController.eAction.SpeedUp)
            {
                ++mCurrentProgress;
                ReportProgressChanged();

                // With TargetCount 4, the fourth SpeedUp action reports progress 4 and then
                // completes the objective.
                if (mCurrentProgress >= Definition.TargetCount)
                {
                    CompleteObjective();
                }
            }
        }

        /// <summary>
        /// When both the current and maximum tokens are present, argument 0 is the current count
        /// and argument 1 the target, e.g. 1 and 4 after one speed-up. With only the maximum token,
        /// argument 0 is the target.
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
                // The bad string and the definition name are logged with the asset as context, and
                // an empty string is returned, so callers never see the exception.
                Debug.LogError(String.Format("Error formatting objective string \"{0}\" in objective {1}", str,
                    Definition.name), Definition);
                // If we ever hit this state, default back to something that doesn't throw
                return "";
            }
        }

        public override string GetDisplayName()
        {
            // GetDisplayName and GetDisplayNameProgress differ only in which localisation key they
            // look up.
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
