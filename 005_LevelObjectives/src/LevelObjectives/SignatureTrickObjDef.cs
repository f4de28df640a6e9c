/*
 * Defines an objective asset that counts tricks whose card is flagged as a signature trick, plus
 * the runtime instance that tracks it. While active, the instance listens to TrickController's
 * OnTrickBegan and increments its count for each signature trick started. It reports progress
 * after each increment and completes when the count reaches TargetCount. Display names are
 * localised and filled with the count and the target, and the intro camera cycles through a
 * shuffled copy of the definition's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Signature Trick", fileName = "Signature Trick.objective.asset")]
    public class SignatureTrickObjDef : LevelObjectiveDefinition
    {
        public int TargetCount = 1;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new SignatureTrickObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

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

    public class SignatureTrickObjInstance : LevelObjectiveInstance
    {
        private int mNextCameraIndex;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        /// <summary>
        /// Holds the count returned by CurrentProgress; it is 0 when the instance is created and is
        /// not reset in OnActivated.
        /// </summary>
        private int mTargetProgress;

        // Constructor
        public SignatureTrickObjInstance(SignatureTrickObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public SignatureTrickObjDef Definition
        {
            get { return (SignatureTrickObjDef) base.Definition; }
        }

        public override int CurrentProgress
        {
            get { return mTargetProgress; }
        }

        public override int TargetProgress
        {
            get { return Definition.TargetCount; }
        }

        /// <summary>
        /// The index is advanced before use, so with three shuffled cameras successive calls return
        /// elements 1, 2, 0, 1 and so on.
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
            // Each activation adds one subscription and each deactivation removes one, so the two
            // must be called in pairs or a trick would be counted more than once.
            TrickController.Instance.OnTrickBegan += TrackPlayerTrick;
        }

        protected override void OnDeactivated()
        {
            TrickController.Instance.OnTrickBegan -= TrackPlayerTrick;
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        private void TrackPlayerTrick(TrickController.TrickDef trickDef)
        {
            // Any trick counts as long as its card definition has the Signature flag; the trick's
            // name plays no part.
            if (trickDef.CardDefinition.Signature)
            {
                ++mTargetProgress;
                ReportProgressChanged();

                // With TargetCount 2, the second signature trick reports progress 2 and then
                // completes the objective.
                if (mTargetProgress >= Definition.TargetCount)
                {
                    CompleteObjective();
                }
            }
        }

        /// <summary>
        /// When the localised text holds both tokens, argument 0 is the current count and argument
        /// 1 the target. With only the maximum token, argument 0 is the target; text with neither
        /// token is returned as it is.
        /// </summary>
        private string FormatStringForProgressNoThrow(string str)
        {
            if (str.Contains(CUR_VALUE_VAR) && str.Contains(MAX_VALUE_VAR))
            {
                return string.Format(str, mTargetProgress, Definition.TargetCount);
            }

            if (str.Contains(MAX_VALUE_VAR))
            {
                return string.Format(str, Definition.TargetCount);
            }

            return str;
        }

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
