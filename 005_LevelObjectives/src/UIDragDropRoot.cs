using UnityEngine;

/// <summary>
/// All drag & drop operations must be parented under this object for the DDD system to work.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Drag and Drop Root")]
public class UIDragDropRoot : MonoBehaviour
{
	/// <summary>
	/// This value is cached on OnEnable. If you intend to use it afterwards, make sure you no longer need
	/// this instance to be active, as it will be cleared when this object gets disabled.
	/// </summary>

	static public Transform root;

	void OnEnable () { root = transform; }
	/// <summary>
	/// Clears only when still pointing here, so disabling an older root leaves a newer one
	/// registered.
	/// </summary>
	void OnDisable () { if (root == transform) root = null; }
}
