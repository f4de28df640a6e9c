/*
 * Base asset for level objectives, holding the shared settings: whether the objective is a hidden
 * bonus, its reward card, its display name keys and its intro cameras. Subclasses create their
 * instance and add their own checks on top of the intro camera validation here.
 */
using System;
using UnityEngine;

namespace LevelObjectives {
	public abstract class LevelObjectiveDefinition : Objectives.ObjectiveDefinition, ValidationUtility.IValidatable
	{
		[Serializable]
		public class IntroCameraInfo : ValidationUtility.IValidatable
		{
			[Tooltip("This must match a camera identifier in the level.")]
			public string CameraIdentifier = "FreeRunIntro";

			public void RunValidation()
			{
				if (string.IsNullOrEmpty(CameraIdentifier))
				{
					throw new ValidationException("You should set an identifier for the camera to use", null, null);
				}
			}
		}

		[Tooltip("If it is a bonus objective, it will be hidden, and not required to be completed in order to progress.")]
		public bool IsBonusObjective;

		[Tooltip("The trick card a bonus objective shows as its reward.")]
		public TrickCardDefinition RewardCard;

		[UILocalisation]
		public string DisplayName;

		[UILocalisation]
		public string DisplayNameProgress;

		[Tooltip("List cameras to use during the intro if this objective is incomplete.")]
		public IntroCameraInfo[] IntroCameras;

		public virtual void RunValidation()
		{
			// Bonus objectives skip the camera checks, and so does a missing camera list.
			if (!IsBonusObjective && IntroCameras != null)
			{
				for (int i = 0; i < IntroCameras.Length; i++)
				{
					try
					{
						IntroCameras[i].RunValidation();
					}
					catch (ValidationException cause)
					{
						// The failing camera's index is added to the message, and the inner error
						// is kept as the cause.
						throw new ValidationException("Intro camera list, index: " + i, this, cause);
					}
				}
			}
		}
	}
}
