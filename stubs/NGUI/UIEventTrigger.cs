// Stand-in for NGUI's UIEventTrigger: runs its EventDelegate lists when the object is hovered, pressed, selected or clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>
	/// The trigger whose delegates are running.
	/// </summary>

	static public UIEventTrigger current;

	public List<EventDelegate> onHoverOver = new List<EventDelegate>();
	public List<EventDelegate> onHoverOut = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDoubleClick = new List<EventDelegate>();

	/// <summary>
	/// Unlike NGUI, ignores Collider2D and gives true when no collider exists.
	/// </summary>
	public bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	void Run (List<EventDelegate> list)
	{
		if (current != null || !isColliderEnabled) return;
		current = this;
		EventDelegate.Execute(list);
		current = null;
	}

	void OnHover (bool isOver) { Run(isOver ? onHoverOver : onHoverOut); }

	void OnPress (bool pressed) { Run(pressed ? onPress : onRelease); }

	void OnSelect (bool selected) { Run(selected ? onSelect : onDeselect); }

	void OnClick () { Run(onClick); }

	void OnDoubleClick () { Run(onDoubleClick); }
}
