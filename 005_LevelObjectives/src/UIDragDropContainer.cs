using UnityEngine;

// Holds the target that drag and drop items are reparented into; defaults to this object's transform
[AddComponentMenu("NGUI/Interaction/Drag and Drop Container")]
public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;

	/// <summary>
	/// Resolved in Start, so anything reading reparentTarget earlier may still see null.
	/// </summary>
	protected virtual void Start ()
	{
		if (reparentTarget == null)
			reparentTarget = transform;
	}
}
