/*
 * Defines an objective asset in which the player collects the letters of a word, plus the runtime
 * instance that tracks them. Activation allocates one found flag per letter of Word and subscribes
 * to the static LetterPickup.OnLetterPickup event. Each pickup is matched to an unfound position
 * holding that letter. A match sets the flag, raises the count and reports progress, and the
 * objective completes when every position is found. The progress text shows found letters in place
 * and underscores for the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjectives
{
    [CreateAssetMenu(menuName = "Objectives/Word Pickup", fileName = "Word Pickup.objective.asset")]
    public class WordPickupObjDef : LevelObjectiveDefinition, ValidationUtility.IValidatable
    {
        /// <summary>
        /// The word to spell; its length is the target progress, and validation rejects any
        /// whitespace in it.
        /// </summary>
        public string Word;

        public override Objectives.ObjectiveInstance CreateInstance()
        {
            return new WordPickupObjInstance(this);
        }

        public override void RunValidation()
        {
            base.RunValidation();

            // Every character is checked, so a space anywhere, such as between two words, fails
            // validation.
            for (int i = 0; i < Word.Length; ++i)
            {
                if (char.IsWhiteSpace(Word[i]))
                {
                    throw new ValidationException("Word contains white space character", this);
                }
            }
        }
    }

    public class WordPickupObjInstance : LevelObjectiveInstance
    {
        private bool[]
            mFoundLetters; // Tracks which letters we have found. Note: we only allow each letter to be picked up once

        private int mNextCameraIndex;

        private List<LevelObjectiveDefinition.IntroCameraInfo> mShuffledIntroCameraInfos =
            new List<LevelObjectiveDefinition.IntroCameraInfo>();

        private int mTargetProgress;

        // Constructor
        public WordPickupObjInstance(WordPickupObjDef def) : base(def)
        {
            mShuffledIntroCameraInfos = new List<LevelObjectiveDefinition.IntroCameraInfo>(def.IntroCameras);
            Random_Shuffle.Shuffle(mShuffledIntroCameraInfos);
        }

        public WordPickupObjDef Definition
        {
            get { return (WordPickupObjDef) base.Definition; }
        }

        public override int CurrentProgress
        {
            get { return mTargetProgress; }
        }

        public override int TargetProgress
        {
            get { return Definition.Word.Length; }
        }

        protected override void OnActivated()
        {
            // The flags are reallocated on every activation, which clears earlier pickups together
            // with the count.
            mFoundLetters = new bool[Definition.Word.Length];
            mTargetProgress = 0;
            LetterPickup.OnLetterPickup += ProcessLetterPickup;
        }

        protected override void OnDeactivated()
        {
            LetterPickup.OnLetterPickup -= ProcessLetterPickup;
        }

        protected override void OnCompleted()
        {
        }

        protected override void OnRevealed()
        {
        }

        // Returns the index of the pickup or -1 if not found
        private int FindPickupLetterIndex(char letter)
        {
            // Note: we need to uppercase the letter because xml parser will uppercase all text and we are comparing using the parsed value
            letter = char.ToUpper(letter);

            // The last unfound position holding the letter wins. For "BOB", the first B picked up
            // fills position 2 and the second fills position 0.
            int resultIndex = -1;
            for (int i = 0; i < Definition.Word.Length; ++i)
            {
                // We are allowed to pickup each letter once
                // Letters can appear multiple times, so don't stop at the first match.
                if (!mFoundLetters[i] && Definition.Word[i] == letter)
                {
                    resultIndex = i;
                }
            }

            return resultIndex;
        }

        private void ProcessLetterPickup(LetterPickup pickup)
        {
            // Determine if this pickup is at an valid index to pickup
            int index = FindPickupLetterIndex(pickup.Letter);
            // A letter with no unfound position left, such as a third B for "BOB", is logged as an
            // error and changes nothing.
            if (index != -1)
            {
                ++mTargetProgress;

                // Record the the pickup was found
                mFoundLetters[index] = true;
                // Progress is reported after the flag is set, so a listener that reads
                // GetDisplayNameProgress sees the new letter.
                ReportProgressChanged();

                // Did we find all letters
                if (mTargetProgress == Definition.Word.Length)
                {
                    CompleteObjective();
                }
            }
            else
            {
                LevelObjectiveMgr.LogError("Payer picked up a letter they were not expecting :" + pickup.Letter, pickup.gameObject);
            }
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

        public override string GetDisplayName()
        {
            // The whole word, uppercased, is substituted as argument 0 of the localised text.
            return string.Format(LocalisationManager.Instance.GetLocalisation(Definition.DisplayName),
                Definition.Word.ToUpper());
        }

        public override string GetDisplayNameProgress()
        {
            // Before any pickup, the full display name is shown instead of a row of underscores;
            // this branch also avoids reading mFoundLetters before activation allocates it.
            if (mTargetProgress == 0)
            {
                return GetDisplayName();
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Each position becomes its letter if found, else an underscore, so "BOB" with only
            // position 2 found gives "__B".
            for (int i = 0; i < Definition.Word.Length; ++i)
            {
                if (mFoundLetters[i])
                {
                    builder.Append(Definition.Word[i]);
                }
                else
                {
                    builder.Append("_");
                }
            }

            return builder.ToString();
        }
    }
}
