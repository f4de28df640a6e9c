/*
 * Defines a distance objective whose instance adds up player travel only while a Manual trick is
 * in progress and, when Zone is set, only while that zone is active. Activation subscribes to
 * TrickController's trick begin and end events to toggle the in-manual flag, and deactivation
 * unsubscribes. The manager's per-frame Update advances the distance, reports progress each time
 * it crosses a multiple of ReportProgressMeters, and completes the objective at TargetDistance.
 * Display strings receive the target distance and the current distance.
 */
using System;
using UnityEngine;
using LevelObjectives;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName="Objectives/Manual Distance", fileName="Manual Distance.objective.asset")]
    public class ManualDistanceObjDef : LevelObjectives.LevelObjectiveDefinition
    {
        [Tooltip("Optional")]
        public string Zone;

        public float TargetDistance;

        /// <summary>
        /// Truncated to an integer when used. Values below 1 truncate to 0, and the modulo in
        /// Update would then divide by zero, so it must be at least 1.
        /// </summary>
        [Tooltip("How many meters should we go before reporting progress in the HUD")]
        public float ReportProgressMeters = 10f;

        public bool HasZone
        {
            get
            {
                return string.IsNullOrEmpty(this.Zone);
            }
        }

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new ManualDistanceObjInstance(this);
        }
    }

    public class ManualDistanceObjInstance : LevelObjectiveInstance
    {
        /// <summary>
        /// Meters accumulated toward TargetDistance, clamped to the target on completion.
        /// </summary>
        private float CurrentDist;
        /// <summary>
        /// True between a Manual trick's begin and end events.
        /// </summary>
        private bool DoingManual;

        public ManualDistanceObjDef Definition
        {
            get
            {
                return base.Definition as ManualDistanceObjDef;
            }
        }

        /// <summary>
        /// Truncates toward zero, so 9.9 meters reports as 9.
        /// </summary>
        public override int CurrentProgress
        {
            get
            {
                return (int)this.CurrentDist;
            }
        }

        public override int TargetProgress
        {
            get
            {
                return (int)this.Definition.TargetDistance;
            }
        }

        public ManualDistanceObjInstance(ManualDistanceObjDef definition)
            : base(definition)
        {
        }

        public override string GetDisplayName()
        {
            return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(this.Definition.DisplayName), this.Definition.TargetDistance);
        }

        public override string GetDisplayNameProgress()
        {
            return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(this.Definition.DisplayNameProgress), (int)this.CurrentDist, Mathf.RoundToInt(this.Definition.TargetDistance));
        }

        /// <summary>
        /// Handlers are removed in OnDeactivated. Delegate equality compares target and method, so
        /// the freshly built delegates there match these.
        /// </summary>
        protected override void OnActivated()
        {
            SingletonMonoBehaviour<TrickController>.Instance.OnTrickBegan += new Action<TrickController.TrickDef>(this.OnTrickBegan);
            SingletonMonoBehaviour<TrickController>.Instance.OnTrickEnded += new TrickController.TrickEnded(this.OnTrickEnded);
        }

        protected override void OnDeactivated()
        {
            SingletonMonoBehaviour<TrickController>.Instance.OnTrickBegan -= new Action<TrickController.TrickDef>(this.OnTrickBegan);
            SingletonMonoBehaviour<TrickController>.Instance.OnTrickEnded -= new TrickController.TrickEnded(this.OnTrickEnded);
        }

        public override void Update()
        {
            base.Update();
            // Advances only when the objective is active, incomplete and mid-manual, and either no
            // zone is set or the player's zone detector reports that zone active.
            if (this.State == LevelObjectiveInstance.eState.Active && !base.IsComplete && this.DoingManual && (string.IsNullOrEmpty(this.Definition.Zone) || SingletonMonoBehaviour<PlayerController>.Instance.ZoneDetector.IsZoneActive(this.Definition.Zone)))
            {
                float previousDist = this.CurrentDist;
                this.CurrentDist += SingletonMonoBehaviour<PlayerController>.Instance.CurrentVelocityDelta;
                // Clamping makes the final report show exactly the target. Progress is reported
                // before completion so listeners see the full value first.
                if (this.CurrentDist >= this.Definition.TargetDistance)
                {
                    this.CurrentDist = this.Definition.TargetDistance;
                    this.ReportProgressChanged(false);
                    this.CompleteObjective(false);
                }
                else
                {
                    // Reports only when the whole-meter value lands on a multiple. With
                    // ReportProgressMeters 10, going from 19.6 to 20.3 gives remainders 9 and 0,
                    // so it reports. A single frame jumping from 19 to 31 gives remainder 1 and
                    // skips that report.
                    int previousRemainder = (int)previousDist % (int)this.Definition.ReportProgressMeters;
                    int currentRemainder = (int)this.CurrentDist % (int)this.Definition.ReportProgressMeters;
                    if (currentRemainder == 0 && currentRemainder != previousRemainder)
                    {
                        this.ReportProgressChanged(false);
                    }
                }
            }
        }

        private void OnTrickBegan(TrickController.TrickDef def)
        {
            if (def.TrickData.Type == TrickData.TrickType.Manual)
            {
                this.DoingManual = true;
            }
        }

        private void OnTrickEnded(TrickController.TrickDef def, float score)
        {
            if (def.TrickData.Type == TrickData.TrickType.Manual)
            {
                this.DoingManual = false;
            }
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }
    }
}
