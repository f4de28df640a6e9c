/*
 * Defines a star-chase objective asset and its runtime instance, which hands control to the
 * StarChaseController singleton. Activation switches the controller on and subscribes to its
 * star-moved and star-collected events; deactivation reverses both. Each star move raises the
 * progress count and plays a progress sound from audio data loaded through HybridAssetMgr.
 * Collecting the star sets progress to the target and completes the objective. Validation checks
 * only that the audio data path is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Star Chase", fileName = "Star Case.objective.asset")]
    public class StarChaseObjDef : LevelObjectiveDefinition
    {
        [SerializeField] [Tooltip("How many Star positions to use in the level before completing")]
        private int m_TargetStarPlaceholderCount;

        [HybridAssetPath, SerializeField] private string m_GlobalUIDataPath;

        public int TargetStarPlaceholderCount
        {
            get { return m_TargetStarPlaceholderCount; }
        }

        /// <summary>
        /// Loads the asset through HybridAssetMgr on each call; the instance calls it once per star
        /// move.
        /// </summary>
        public GlobalObjectiveAudioData LoadGlobalUIData()
        {
            return HybridAssetMgr.Instance.LoadAsset<GlobalObjectiveAudioData>(m_GlobalUIDataPath);
        }

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new StarChaseObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

            if (string.IsNullOrEmpty(m_GlobalUIDataPath))
            {
                throw new ValidationException("Global UI Data path not defined for " + name, this);
            }
        }
    }

    public class StarChaseObjInstance : LevelObjectiveInstance
    {
        private int mNextCameraIndex;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        private int mTargetProgress;

        // Constructor
        public StarChaseObjInstance(StarChaseObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public StarChaseObjDef Definition
        {
            get { return (StarChaseObjDef) base.Definition; }
        }

        public override int CurrentProgress
        {
            get { return mTargetProgress; }
        }

        public override int TargetProgress
        {
            get { return Definition.TargetStarPlaceholderCount; }
        }

        public override string GetDisplayName()
        {
            // Display names are localised but not filled with progress values.
            return LocalisationManager.Instance.GetLocalisation(Definition.DisplayName);
        }

        public override string GetDisplayNameProgress()
        {
            return LocalisationManager.Instance.GetLocalisation(Definition.DisplayNameProgress);
        }

        /// <summary>
        /// The index is advanced before use, so with two cameras successive calls return elements
        /// 1, 0, 1, 0.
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
            // The controller's Activated flag is set before the handlers are added, and progress
            // restarts at 0 on each activation.
            StarChaseController.Instance.Activated = true;
            mTargetProgress = 0;
            StarChaseController.Instance.OnStarMoved += PlayStarMovedSound;
            StarChaseController.Instance.OnStarCollected += FinishObjective;
        }

        protected override void OnDeactivated()
        {
            StarChaseController.Instance.Activated = false;
            StarChaseController.Instance.OnStarMoved -= PlayStarMovedSound;
            StarChaseController.Instance.OnStarCollected -= FinishObjective;
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        /// <summary>
        /// Collecting the star finishes the objective at once, whatever the move count. Progress is
        /// forced to the target so the report shows full completion, e.g. 5 of 5 even after only
        /// two moves.
        /// </summary>
        private void FinishObjective()
        {
            mTargetProgress = Definition.TargetStarPlaceholderCount;
            ReportProgressChanged();
            CompleteObjective();
        }

        private void PlayStarMovedSound()
        {
            // The count is raised before the sound plays, so the first move plays the sound for
            // progress 1.
            ++mTargetProgress;
            Definition.LoadGlobalUIData().PlayObjectiveProgressSfx(CurrentProgress);
        }
    }
}
