/*
 * Asset that lists transform paths relative to a root. AddMixingTransforms adds each one to an
 * AnimationState as a mixing transform, and may include its children. A path that is not found
 * under the root is logged as an error and skipped.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Animation/Mixing Transform Data")]
public class MixingTransformData : ScriptableObject
{
	[System.Serializable]
	public class Entry
	{
		[Tooltip("eg SquashStretchRoot/BoardNode_Wheels")]
		public string TransformPath;
		public bool Recursive;
	}

	[SerializeField]
	private Entry[] Entries;

	public void AddMixingTransforms(Transform root, AnimationState animationState)
	{
		for (int i = 0; i < Entries.Length; i++)
		{
			var e = Entries[i];
			var t = root.Find(e.TransformPath);

			if (t != null)
			{
				animationState.AddMixingTransform(t, e.Recursive);
			}
			else
			{
				Debug.LogError(string.Format("MixingTransformData.AddMixingTransforms() failed to find transform {0}.", e.TransformPath), this);
			}
		}
	}
}
