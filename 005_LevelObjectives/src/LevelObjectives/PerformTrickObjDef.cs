/*
 * Defines a trick-count objective that matches either one named trick card or any trick of a given
 * type, optionally only inside a target zone. While active, the instance listens to
 * ScoreController combo additions, counts each match, reports progress on each match, and
 * completes once the count reaches TargetCount. The count resets whenever the objective is
 * activated. Display strings have {Current}, {Target} and {TrickName} replaced, and intro cameras
 * rotate through a per-instance shuffled copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelObjectives;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName="Objectives/Perform Trick", fileName="Perform Trick.objective.asset")]
    public class PerformTrickObjDef : LevelObjectives.LevelObjectiveDefinition
    {
        /// <summary>
        /// When true, matching compares card text against TrickName. When false, it compares the
        /// trick type against TrickType.
        /// </summary>
        public bool SpecificTrick;

        [UILocalisation(null)]
        public string TrickName;

        public TrickData.TrickType TrickType;

        public bool SpecificZone;

        public int TargetCount = 1;

        public string TargetZone = string.Empty;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new PerformTrickObjInstance(this);
        }

        /// <summary>
        /// Throws when a specific trick has no name, a specific zone has no zone name, TargetCount
        /// is below 1, or either display name is missing.
        /// </summary>
        public override void RunValidation()
        {
            base.RunValidation();

            if (string.IsNullOrEmpty(this.TrickName) && this.SpecificTrick)
            {
                throw new ValidationException(string.Format("Perform Trick should specify a trick name if it's a specific trick", new object[0]), this, null);
            }
            if (string.IsNullOrEmpty(this.TargetZone) && this.SpecificZone)
            {
                throw new ValidationException(string.Format("Perform Trick should specify a trick name if it's a specific trick", new object[0]), this, null);
            }
            if (this.TargetCount <= 0)
            {
                throw new ValidationException(string.Format("Perform Trick Target Count must be at least 1", new object[0]), this, null);
            }
            if (string.IsNullOrEmpty(this.DisplayName) || string.IsNullOrEmpty(this.DisplayNameProgress))
            {
                throw new ValidationException("Perform Trick requires display names.", this, null);
            }
        }
    }

    public class PerformTrickObjInstance : LevelObjectiveInstance
    {
        /// <summary>
        /// Matches counted since the last activation.
        /// </summary>
        private int Count;
        private int LastTimeCameraChange;
        private List<LevelObjectiveDefinition.IntroCameraInfo> ShuffledPerformTrickCameras = new List<LevelObjectiveDefinition.IntroCameraInfo>();

        public PerformTrickObjDef Definition
        {
            get
            {
                return base.Definition as PerformTrickObjDef;
            }
        }

        public override int CurrentProgress
        {
            get
            {
                return this.Count;
            }
        }

        public override int TargetProgress
        {
            get
            {
                return this.Definition.TargetCount;
            }
        }

        public PerformTrickObjInstance(PerformTrickObjDef definition) : base(definition)
        {
            this.ShuffledPerformTrickCameras = new List<LevelObjectiveDefinition.IntroCameraInfo>(definition.IntroCameras);
            Random_Shuffle.Shuffle<LevelObjectiveDefinition.IntroCameraInfo>(this.ShuffledPerformTrickCameras);
        }

        private LevelObjectiveDefinition.IntroCameraInfo ChooseNextIntroCamera()
        {
            this.LastTimeCameraChange++;
            if (this.LastTimeCameraChange >= this.ShuffledPerformTrickCameras.Count)
            {
                this.LastTimeCameraChange = 0;
            }
            return this.ShuffledPerformTrickCameras[this.LastTimeCameraChange];
        }
        
        public override IList<LevelObjectiveDefinition.IntroCameraInfo> GetIntroCameras()
        {
            List<LevelObjectiveDefinition.IntroCameraInfo> list = new List<LevelObjectiveDefinition.IntroCameraInfo>();
            list.Add(this.ChooseNextIntroCamera());
            return list;
        }
        
        /// <summary>
        /// The count restarts at zero on every activation before the combo handler is attached.
        /// </summary>
        protected override void OnActivated()
        {
            this.Count = 0;
            SingletonMonoBehaviour<ScoreController>.Instance.OnAddedToCombo += new ScoreController.ComboChanged(this.OnAddedToCombo);
        }

        protected override void OnDeactivated()
        {
            SingletonMonoBehaviour<ScoreController>.Instance.OnAddedToCombo -= new ScoreController.ComboChanged(this.OnAddedToCombo);
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        /// <summary>
        /// Called for each card added to the combo. Both branches apply the same zone rule: the
        /// match passes if no zone is required or the required zone is currently active.
        /// </summary>
        private void OnAddedToCombo(TrickCardDefinition def)
        {
            if (this.Definition.SpecificTrick)
            {
                if ((this.Definition.SpecificZone && SingletonMonoBehaviour<PlayerController>.Instance.ZoneDetector.IsZoneActive(this.Definition.TargetZone)) || !this.Definition.SpecificZone)
                {
                    // TrickName is compared as stored, which is the same string FormatName passes
                    // to GetLocalisation.
                    if (def.CardText == this.Definition.TrickName)
                    {
                        this.Count++;
                        this.ReportProgressChanged(false);
                        // Uses >= so a count that overshoots still completes.
                        if (this.Count >= this.Definition.TargetCount)
                        {
                            this.CompleteObjective(false);
                        }
                    }
                }
            }
            else if ((this.Definition.SpecificZone && SingletonMonoBehaviour<PlayerController>.Instance.ZoneDetector.IsZoneActive(this.Definition.TargetZone)) || !this.Definition.SpecificZone)
            {
                // The default grind trick card is excluded, so it never counts toward a type-based
                // objective even when its type matches.
                if (def.TrickData.Type == this.Definition.TrickType && def != SingletonMonoBehaviour<TrickController>.Instance.DefaultGrindTrickCard)
                {
                    this.Count++;
                    this.ReportProgressChanged(false);
                    if (this.Count >= this.Definition.TargetCount)
                    {
                        this.CompleteObjective(false);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each token with plain text: with Count 2 and TargetCount 5,
        /// "{Current}/{Target}" becomes "2/5". {TrickName} becomes the localised trick name.
        /// </summary>
        public string FormatName(string name)
        {
            try
            {
                if (name.Contains("{Current}"))
                {
                    name = name.Replace("{Current}", this.Count.ToString());
                }
                if (name.Contains("{Target}"))
                {
                    name = name.Replace("{Target}", this.Definition.TargetCount.ToString());
                }
                if (name.Contains("{TrickName}"))
                {
                    name = name.Replace("{TrickName}", SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(this.Definition.TrickName));
                }
            }
            catch (FormatException)
            {
                Debug.LogError(string.Format("FormatName on {0} asset '{1}' failed. {1}", name, base.Definition.name), this.Definition);
                return "FORMAT NAME FAILED";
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
