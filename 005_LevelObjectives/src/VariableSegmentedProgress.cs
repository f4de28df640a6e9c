/*
 * Shows an integer as a vertical column of sprite segments under m_SegmentGroup, with the first
 * Value segments in the "on" colour and the rest "off". Setting Value or SegmentCount clamps the
 * input and calls RefreshDisplay only when the stored value changes. RefreshDisplay clones the
 * template into new "Segment_i" children when the child count differs from SegmentCount; otherwise
 * it only recolours the existing ones.
 */
using UnityEngine;

public class VariableSegmentedProgress : MonoBehaviour
{
	private int m_Value;
	private int m_SegmentCount;
	[Header("-= Segments =-")]
	[SerializeField]
	private GameObject m_SegmentTemplate;
	
	[SerializeField]
	private Transform m_SegmentGroup;

	[SerializeField]
	private Color m_SegmentColorOn = Color.white;

	[SerializeField]
	private Color m_SegmentColorOff = Color.black;

	[SerializeField]
	private float m_SegmentMaxHeight = 1000f;

	[SerializeField]
	private int m_SegmentPadding;


	
	[Header("-= Other =-")]
	[SerializeField]
	private UIWidget m_Widget;

	public int Value
	{
		get
		{
			return m_Value;
		}
		set
		{
			// Clamped against the current SegmentCount, so set SegmentCount first; e.g. with 4
			// segments, setting 7 stores 4.
			value = Mathf.Clamp (value, 0, m_SegmentCount);
			if(m_Value != value)
			{
				m_Value = value;
				RefreshDisplay();
			}
		}
	}

	public int SegmentCount
	{
		get
		{
			return m_SegmentCount;
		}
		set
		{
			// Keeps at least one segment, which also keeps the height division in RefreshDisplay
			// away from zero.
			value = Mathf.Max (1, value);
			if(m_SegmentCount != value)
			{
				m_SegmentCount = value;
				RefreshDisplay ();
			}
		}
	}


	public Vector3 GetNextSegmentWorldLocation()
	{
		// Finds children by their generated "Segment_i" names and returns the position of the
		// first inactive one, or Vector3.zero when all are active.
		for (int i = 0; i < m_SegmentCount; i++) {
			Transform child = m_SegmentGroup.Find("Segment_"+i);
			if (!child.gameObject.activeInHierarchy) {
				return child.position;
			}
		}
		return Vector3.zero;
	}

	public void RefreshDisplay()
	{
		// Segments stack bottom to top across the widget height; e.g. height 200 with 4 segments
		// gives start -100, step 50 and centres at -75, -25, 25, 75.
		Vector3 lineStart = Vector3.up* m_Widget.height * -0.5f;
		Vector3 lineMove = Vector3.up * (m_Widget.height / m_SegmentCount);
		if (m_SegmentCount != m_SegmentGroup.childCount) {
			Debug.Log (string.Format ("Full rebuild {0} != {1}", SegmentCount, m_SegmentGroup.childCount));
			Generic.DestroyChildren (m_SegmentGroup);
			// The template is switched on only while cloning so each copy starts active, then
			// switched off so the template itself is not shown.
			m_SegmentTemplate.SetActive (true);
			GameObject temp = null;
			for (int i = 0; i < m_SegmentCount; i++) {
				temp = Instantiate (m_SegmentTemplate) as GameObject;
				temp.name = "Segment_"+i;
				Generic.ObjectAttach (temp.transform, m_SegmentGroup);
				temp.transform.localPosition  = lineStart + (lineMove*(i+0.5f));

				UISprite render = temp.GetComponent<UISprite>();
				// Height is the step minus half the padding, capped at m_SegmentMaxHeight and
				// floored; e.g. step 50 with padding 10 gives 45.
				render.height = Mathf.FloorToInt(Mathf.Min(m_SegmentMaxHeight,lineMove.y-m_SegmentPadding*0.5f));
				
				// Index i is lit when i < m_Value; e.g. value 2 lights segments 0 and 1.
				render.color = i >= m_Value ? m_SegmentColorOff : m_SegmentColorOn;
			}
			m_SegmentTemplate.SetActive (false);
		} else {
			//Just do a Background refresh
			UISprite render = null;
			for (int i = 0; i < m_SegmentCount; i++) {
				render = m_SegmentGroup.gameObject.GetComponentOfChild<UISprite>("Segment_"+i);
				if(render != null){
					
					render.color = i >= m_Value ? m_SegmentColorOff : m_SegmentColorOn;
				}
			}
		}


	}
}
