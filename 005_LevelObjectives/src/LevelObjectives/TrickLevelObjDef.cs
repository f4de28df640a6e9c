/*
 * Defines an objective asset met when the player starts a trick whose card has reached a required
 * upgrade level, plus its runtime instance. The required level comes from TargetLevel, indexed by
 * the XP level captured in XPLevelBasedObjective and clamped to the last entry. While active, the
 * instance listens to TrickController's OnTrickBegan. When TrickName is set only that trick is
 * checked; otherwise every trick is. Completion is reported as progress 0 or 1, and display
 * strings are filled with the required level and the trick name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Trick Level", fileName = "Trick Level.objective.asset")]
    public class TrickLevelObjDef : LevelObjectiveDefinition
    {
        [UILocalisation]
        public string TrickName;

        /// <summary>
        /// Required card level for each XP level, starting at level 0; validation requires the
        /// first entry to be 0.
        /// </summary>
        public int[] TargetLevel;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new TrickLevelObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

            if (TargetLevel.Length <= 0)
            {
                throw new ValidationException("Levels must have at least one value", this);
            }

            // An entry of 0 is met by any card, because the card level compared against it is the
            // upgrade level plus one.
            if (TargetLevel[0] != 0)
            {
                throw new ValidationException("The first entry in the TargetLevel list must be 0", this);
            }
            
            if (string.IsNullOrEmpty(DisplayName) || string.IsNullOrEmpty(DisplayNameProgress))
            {
                throw new ValidationException("Display name not defined", this);
            }
        }
    }

    public class TrickLevelObjInstance : XPLevelBasedObjective
    {
        private int mNextCameraIndex;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        // Constructor
        public TrickLevelObjInstance(TrickLevelObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public TrickLevelObjDef Definition
        {
            get { return (TrickLevelObjDef) base.Definition; }
        }

        public override int CurrentProgress
        {
            // Progress is binary: 0 until complete, then 1.
            get { return IsComplete ? 1 : 0; }
        }

        /// <summary>
        /// For TargetLevel {0, 1, 2}, a player captured at level 1 needs card level 1, and one
        /// captured at level 5 needs level 2, the last entry.
        /// </summary>
        public override int TargetProgress
        {
            // This property indexes TargetLevel through CircularClampIndex.
            get { return Definition.TargetLevel[CircularClampIndex(Definition.TargetLevel, PlayerXPLevelAtStart)]; }
        }

        /// <summary>
        /// Successive calls cycle through the shuffled list starting from its second element, then
        /// wrap back to the first.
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
            TrickController.Instance.OnTrickBegan += TrackPlayerMilestone;
        }

        protected override void OnDeactivated()
        {
            TrickController.Instance.OnTrickBegan -= TrackPlayerMilestone;
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        private void TrackPlayerMilestone(TrickController.TrickDef trickDef)
        {
            // With TrickName set, only tricks whose data carries exactly that name are checked;
            // with it empty, the else branch checks every trick started.
            if (!string.IsNullOrEmpty(Definition.TrickName))
            {
                if (trickDef.TrickData.TrickName == Definition.TrickName)
                {
                    // The upgrade level is shifted by one before comparing, so a card at upgrade
                    // level 1 counts as level 2 and meets a requirement of 2.
                    int cardUpgradeLevel = trickDef.CardDefinition.GetUpgradeLevel() + 1;

                    // Current xp level starts at 0 so clamp  the values
                    int xpLevel = PlayerXPLevelAtStart;
                    int index = CircularClampIndex(Definition.TargetLevel, xpLevel);
                    
                    // The first qualifying trick at or above the required level completes the
                    // objective; tricks below that level leave progress unchanged.
                    if (cardUpgradeLevel >= Definition.TargetLevel[index])
                    {
                        ReportProgressChanged();
                        CompleteObjective();
                    }
                }
            }
            else
            {
                int cardUpgradeLevel = trickDef.CardDefinition.GetUpgradeLevel() + 1;

                // Current xp level starts at 0 so clamp the values
                int xpLevel = PlayerXPLevelAtStart;
                int index = CircularClampIndex(Definition.TargetLevel, xpLevel);
                
                if (cardUpgradeLevel >= Definition.TargetLevel[index])
                {
                    ReportProgressChanged();
                    CompleteObjective();
                }
            }
        }

        /// <summary>
        /// An index at or past the end returns the last index, e.g. 5 with a three-entry array
        /// gives 2; smaller indices pass through unchanged.
        /// </summary>
        private int CircularClampIndex(Array array, int index)
        {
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

        /// <summary>
        /// With both tokens present, argument 0 is the required card level and argument 1 the trick
        /// name. With only the maximum token, argument 0 is the required level; otherwise the text
        /// is unchanged.
        /// </summary>
        private string FormatStringForProgressNoThrow(string str)
        {
            // Current xp level starts at 0 so clamp the values
            int xpLevel = PlayerXPLevelAtStart;
            int index = CircularClampIndex(Definition.TargetLevel, xpLevel);

            if (str.Contains(CUR_VALUE_VAR) && str.Contains(MAX_VALUE_VAR))
            {
                return string.Format(str, Definition.TargetLevel[index], Definition.TrickName);
            }

            if (str.Contains(MAX_VALUE_VAR))
            {
                return string.Format(str, Definition.TargetLevel[index]);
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
