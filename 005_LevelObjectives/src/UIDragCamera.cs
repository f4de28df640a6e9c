using UnityEngine;

/// <summary>
/// Attach this script to any object with a collider and it will act as if it was a drag area for the draggable camera it's under.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Drag Camera")]
public class UIDragCamera : MonoBehaviour
{
	/// <summary>
	/// Reference to the draggable camera that will be dragged by the script.
	/// </summary>

	public UIDraggableCamera draggableCamera;

	/// <summary>
	/// An inspector reference wins; the parent search runs only when it is empty, once.
	/// </summary>
	void Awake ()
	{
		// The draggableCamera component is usually on a parent object to this object's collider
		if (draggableCamera == null)
			draggableCamera = NGUITools.FindInParents<UIDraggableCamera>(gameObject);
	}

	/// <summary>
	/// Events are dropped unless this component is enabled, its object is active and a camera was
	/// found.
	/// </summary>
	void OnPress (bool pressed) { if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Press(pressed); }
	void OnDrag (Vector2 delta) { if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Drag(delta); }
	void OnScroll (float delta) { if (enabled && NGUITools.GetActive(gameObject) && draggableCamera != null) draggableCamera.Scroll(delta); }
}
