// Stand-in for NGUI's UIEventListener: plain delegates called when the object is clicked, pressed, hovered or selected.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public object parameter;

	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;

	/// <summary>
	/// Checks only a 3D Collider and passes with none; NGUI also checks Collider2D, else false.
	/// </summary>
	bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	void OnClick () { if (isColliderEnabled && onClick != null) onClick(gameObject); }
	void OnDoubleClick () { if (isColliderEnabled && onDoubleClick != null) onDoubleClick(gameObject); }
	void OnHover (bool isOver) { if (isColliderEnabled && onHover != null) onHover(gameObject, isOver); }
	void OnPress (bool isPressed) { if (isColliderEnabled && onPress != null) onPress(gameObject, isPressed); }
	void OnSelect (bool selected) { if (isColliderEnabled && onSelect != null) onSelect(gameObject, selected); }
	void OnScroll (float delta) { if (isColliderEnabled && onScroll != null) onScroll(gameObject, delta); }
	void OnDrag (Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	/// <summary>
	/// The object's listener, added when it has none.
	/// </summary>

	static public UIEventListener Get (GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
