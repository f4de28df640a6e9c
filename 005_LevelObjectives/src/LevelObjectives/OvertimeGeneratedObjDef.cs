/*
 * Defines a time-based objective that completes when the active PlayLevelState reports, on timer
 * expiry, an elapsed time of at least TargetTime seconds. Activation subscribes to that state's
 * OnTimeExpired event, and deactivation unsubscribes only if such a state still exists. Each
 * instance keeps its own shuffled copy of the definition's intro cameras and returns one camera
 * per GetIntroCameras call in rotation. Validation requires a positive time limit and both display
 * names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelObjectives;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName="Objectives/Overtime Generated", fileName="Overtime Generated.objective.asset")]
    public class OvertimeGeneratedObjDef : LevelObjectives.LevelObjectiveDefinition
    {
        public int TargetTime;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new OvertimeGeneratedObjInstance(this);
        }
                
        /// <summary>
        /// Runs the base checks first, then throws ValidationException for a non-positive time or a
        /// missing display name.
        /// </summary>
        public override void RunValidation()
        {
            base.RunValidation();
            if (this.TargetTime <= 0)
            {
                throw new ValidationException("Overtime Generated Time Limit must be greater than zero", this, null);
            }
            if (string.IsNullOrEmpty(this.DisplayName) || string.IsNullOrEmpty(this.DisplayNameProgress))
            {
                throw new ValidationException("Overtime Generated requires display names.", this, null);
            }
        }
    }

    public class OvertimeGeneratedObjInstance : LevelObjectiveInstance
    {
        /// <summary>
        /// Index of the camera last returned. It starts at 0 but is incremented before use.
        /// </summary>
        private int LastTimeCameraChange;
        private List<LevelObjectiveDefinition.IntroCameraInfo> ShuffledOvertimeCameras = new List<LevelObjectiveDefinition.IntroCameraInfo>();

        public OvertimeGeneratedObjDef Definition
        {
            get
            {
                return base.Definition as OvertimeGeneratedObjDef;
            }
        }

        public override int CurrentProgress
        {
            get
            {
                // Progress is binary, 0 or 1, even though TargetProgress reports TargetTime.
                return (this.IsComplete) ? 1 : 0;
            }
        }

        public override int TargetProgress
        {
            get
            {
                return this.Definition.TargetTime;
            }
        }

        public OvertimeGeneratedObjInstance(OvertimeGeneratedObjDef definition) : base(definition)
        {
            // Copies before shuffling, so the definition's camera order is left untouched and each
            // instance gets its own order.
            this.ShuffledOvertimeCameras = new List<LevelObjectiveDefinition.IntroCameraInfo>(definition.IntroCameras);
            Random_Shuffle.Shuffle<LevelObjectiveDefinition.IntroCameraInfo>(this.ShuffledOvertimeCameras);
        }
                
        /// <summary>
        /// Needs at least one intro camera, because an empty list makes the lookup throw. With
        /// three cameras, successive calls return shuffled positions 1, 2, 0, 1, and so on.
        /// </summary>
        private LevelObjectiveDefinition.IntroCameraInfo ChooseNextIntroCamera()
        {
            this.LastTimeCameraChange++;
            if (this.LastTimeCameraChange >= this.ShuffledOvertimeCameras.Count)
            {
                this.LastTimeCameraChange = 0;
            }
            return this.ShuffledOvertimeCameras[this.LastTimeCameraChange];
        }
        
        public override IList<LevelObjectiveDefinition.IntroCameraInfo> GetIntroCameras()
        {
            List<LevelObjectiveDefinition.IntroCameraInfo> list = new List<LevelObjectiveDefinition.IntroCameraInfo>();
            list.Add(this.ChooseNextIntroCamera());
            return list;
        }

        protected override void OnActivated()
        {
            // Requires an active PlayLevelState when the objective activates, because the result
            // is used without a null check.
            SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>().OnTimeExpired += new GameStates.PlayLevelState.TimerExpired(this.OnTimeExpired);
        }
        protected override void OnDeactivated()
        {
            // Deactivation can happen after the play state has ended, so unsubscribing is skipped
            // when no state is found.
            if (SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>() != null)
            {
                SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>().OnTimeExpired -= new GameStates.PlayLevelState.TimerExpired(this.OnTimeExpired);
            }
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        private void OnTimeExpired(int secondsElapsed)
        {
            // Example: with TargetTime 60, an expiry at 45 seconds is ignored, while one at 60 or
            // later reports progress and then completes.
            if (secondsElapsed >= this.Definition.TargetTime)
            {
                this.ReportProgressChanged(false);
                this.CompleteObjective(false);
            }
        }

        /// <summary>
        /// Substitutes TargetTime only when "{0}" is present; for example "Survive {0}s" with 60
        /// becomes "Survive 60s". Text without the placeholder is returned unchanged.
        /// </summary>
        private string FormatName(string name)
        {
            if (name.Contains("{0}"))
            {
                return string.Format(name, this.Definition.TargetTime);
            }
            return name;
        }

        public override string GetDisplayName()
        {
            return this.FormatName(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(this.Definition.DisplayName));
        }

        public override string GetDisplayNameProgress()
        {
            return this.FormatName(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(this.Definition.DisplayNameProgress));
        }
    }
}
