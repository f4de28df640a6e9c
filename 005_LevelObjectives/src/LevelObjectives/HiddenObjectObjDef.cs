/*
 * Objective asset for collecting a set number of hidden objects, naming the prefab to place by its
 * resource path. It creates the matching instance. Validation rejects a zero count and an empty
 * path.
 */
using System;
using UnityEngine;

namespace LevelObjectives {
	[CreateAssetMenu(fileName="Hidden Object.objective.asset", menuName="Objectives/Hidden Object")]
	public class HiddenObjectObjDef : LevelObjectiveDefinition
	{
		[ResourceMan.ResManAsset("Prefabs/Pickups/", ".prefab", null, new string[] { }, new string[] { })]
		public string HiddenObjectPath;

		public int TargetCount;

		public override Objectives.ObjectiveInstance CreateInstance()
		{
			return new HiddenObjectObjInstance(this);
		}

		public override void RunValidation()
		{
			base.RunValidation();
			if (TargetCount == 0)
			{
				throw new ValidationException("Target count should be a value greater than 0", this, null);
			}
			if (string.IsNullOrEmpty(HiddenObjectPath))
			{
				throw new ValidationException("You need to provide asset path for hidden object", this, null);
			}
		}
	}
}
