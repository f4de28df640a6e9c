/*
 * Drives a radial-fill sprite and a ring of marker segments cloned from a template, in play mode
 * and in the editor. Each Update calls TryRefreshNow, which rebuilds and repositions segments only
 * when the dirty flags are set, and pushes the fill amount every frame. The segment root is
 * created only in play mode; without it, segment building and positioning return early.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIRadialProgressBar : MonoBehaviour {
	[SerializeField] UISprite m_RadialSprite;
	[SerializeField] int m_TotalSegments = 5;
	[SerializeField] Transform m_SegmentTemplate;
	[SerializeField] float m_SegmentRadius;
	[SerializeField] float m_Progress = 0;
	[SerializeField] bool m_InverseFill = false;

	Transform m_SegmentsRoot;
	Transform m_Owner;
	bool m_NeedSegmentsUpdate = true;
	bool m_NeedSegmentValueUpdate = true;

	/// <summary>
	/// Marks a rebuild only when the count actually changes.
	/// </summary>
	public int TotalSegments { get { return m_TotalSegments; } set { if (m_TotalSegments != value) { m_TotalSegments = value; m_NeedSegmentsUpdate = true; } } }

	void Awake()
	{
		m_Owner = transform;
		if (Application.isPlaying)
		{
			if (m_SegmentsRoot == null)
			{
				m_SegmentsRoot = new GameObject("Segments").transform;
				Generic.ObjectAttach(m_SegmentsRoot, transform);
			}
			// Hides the template so that only its clones are visible.
			m_SegmentTemplate.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		TryRefreshNow();
	}

	public void OnValidate()
	{
		if (m_TotalSegments < 0)
		{
			m_TotalSegments = 0;
		}
		// Marks both flags so the next Update rebuilds and repositions the segments.
		m_NeedSegmentsUpdate = true;
		m_NeedSegmentValueUpdate = true;
	}

	public void TryRefreshNow(bool forceRefresh = false)
	{
		if (m_NeedSegmentsUpdate || forceRefresh)
		{

			// Clearing to zero first means every clone is recreated from the current template, not
			// only the missing ones.
			UpdateSegments_Immediate(0);
			UpdateSegments_Immediate(m_TotalSegments);
			m_NeedSegmentValueUpdate = true;
			m_NeedSegmentsUpdate = false;
		}

		if (m_NeedSegmentValueUpdate || forceRefresh)
		{
			UpdateSegmentPositions();
			m_NeedSegmentValueUpdate = false;
		}

		UpdateProgressValue();
	}

	private void UpdateSegments_Immediate(bool deleteQueue)
	{
		m_SegmentTemplate.gameObject.SetActive(false);

		if (deleteQueue)
		{
			UpdateSegments_Immediate(0);
		}

		UpdateSegments_Immediate(m_TotalSegments);
		UpdateSegmentPositions();
	}


	private void UpdateSegments_Immediate(int count)
	{
		// No root
		if (m_SegmentsRoot == null)
		{
			return;
		}

		// Nothing to draw
		if (m_SegmentTemplate == null)
		{
			// With no template, every existing segment is removed.
			count = 0;
		}

		// Backfill with new segments
		while (m_SegmentsRoot.childCount < count)
		{
			var segment = Instantiate(m_SegmentTemplate.transform);
			Generic.ObjectAttach(segment, m_SegmentsRoot);
			segment.gameObject.SetActive(true);
		}

		// Remove extra old segments
		for (int index = m_SegmentsRoot.childCount; --index >= count;)
		{
			var segment = m_SegmentsRoot.GetChild(index);
			if (segment)
			{
				if (Application.isPlaying)
				{
					// Destroy is deferred to the end of the frame. Detaching first makes
					// childCount drop at once, so a following backfill does not count dying
					// children.
					segment.SetParent(null);
					Destroy(segment.gameObject);
				}
				else
				{
					DestroyImmediate(segment.gameObject);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (!Application.isPlaying)
		{
			// In the editor, clones are destroyed immediately so none are left in the scene.
			UpdateSegments_Immediate(0);
		}
	}

	void UpdateSegmentPositions()
	{
		if (m_SegmentsRoot == null || m_SegmentsRoot.childCount == 0)
		{
			return;
		}
		if (m_RadialSprite == null)
		{
			return;
		}
		// For example, 5 segments are 72 degrees apart: 0, 72, 144, 216, 288. With InverseFill
		// they go the other way round.
		float angleOffset = 360f / m_SegmentsRoot.childCount;

		for (int index = 0; index < m_SegmentsRoot.childCount; ++index)
		{
			float angle = angleOffset * index;
			if (m_InverseFill)
			{
				angle *= -1;
			}
			UpdateSegmentPosition(m_RadialSprite.transform, m_SegmentsRoot.GetChild(index), angle, m_SegmentRadius);
		}
	}

	static void UpdateSegmentPosition(Transform owner, Transform segment, float angle, float radius)
	{
		segment.localRotation = Quaternion.Euler(0, 0, angle);
		// Offsets along local up by radius, rotated by angle in the radial sprite's space, and
		// turns the segment to match.
		segment.position = owner.transform.TransformPoint(Quaternion.Euler(0, 0, angle) * new Vector3(0, radius, 0));
	}

	public void SetProgressPercent(float progress)
	{
		m_Progress = progress;
	}

	public void SetProgressSegment(int segmentProgress)
	{
		if (m_TotalSegments != 0)
		{
			// For example, 3 of 5 gives 0.6. With zero segments, progress is left unchanged.
			m_Progress = (float)segmentProgress / m_TotalSegments;
		}
	}

	void UpdateProgressValue()
	{
		if (m_RadialSprite)
		{
			m_RadialSprite.fillDirection = UIBasicSprite.FillDirection.Radial360;
			m_RadialSprite.fillAmount = m_Progress;
			m_RadialSprite.invert = m_InverseFill;
		}
	}
}
