using UnityEngine;

/// <summary>
/// Springs the scroll view above this object so that a chosen child, moved by an offset in the
/// panel's local units, sits at the panel's centre. While enabled it springs back to that child
/// whenever a drag ends; disable it to let the view scroll freely.
/// </summary>
public class UICenterOnChildOffset : MonoBehaviour
{
	/// <summary>
	/// Strength of the spring that moves the panel.
	/// </summary>
	public float springStrength = 8f;

	/// <summary>
	/// Called when the panel has reached the centred position.
	/// </summary>
	public SpringPanel.OnFinished onFinished;

	UIScrollView m_ScrollView;
	GameObject m_CenteredObject;
	Vector2 m_Offset;

	/// <summary>
	/// The child last centred on, or null.
	/// </summary>
	public GameObject centeredObject
	{
		get
		{
			return m_CenteredObject;
		}
	}

	void OnEnable()
	{
		if (FindScrollView())
		{
			m_ScrollView.onDragFinished += OnDragFinished;
		}
	}

	void OnDisable()
	{
		if (m_ScrollView != null)
		{
			m_ScrollView.onDragFinished -= OnDragFinished;
		}
	}

	void OnDragFinished()
	{
		if (enabled && m_CenteredObject != null)
		{
			CenterOn(m_CenteredObject.transform, m_Offset.x, m_Offset.y);
		}
	}

	bool FindScrollView()
	{
		if (m_ScrollView == null)
		{
			m_ScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		}
		return m_ScrollView != null;
	}

	public void ClearCenteredObject()
	{
		m_CenteredObject = null;
	}

	/// <summary>
	/// Brings the point offsetX, offsetY from target (in the panel's local units) to the centre of
	/// the panel, along the axes the scroll view can move on.
	/// </summary>
	public void CenterOn(Transform target, float offsetX, float offsetY)
	{
		if (target == null || !FindScrollView() || m_ScrollView.panel == null)
		{
			m_CenteredObject = null;
			return;
		}

		m_CenteredObject = target.gameObject;
		m_Offset = new Vector2(offsetX, offsetY);

		UIPanel panel = m_ScrollView.panel;
		Transform panelTrans = panel.cachedTransform;
		Vector3[] corners = panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

		// The difference between the offset point and the panel's centre, in the panel's space.
		Vector3 cp = panelTrans.InverseTransformPoint(target.position);
		cp.x += offsetX;
		cp.y += offsetY;
		Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
		Vector3 localOffset = cp - cc;

		if (!m_ScrollView.canMoveHorizontally)
		{
			localOffset.x = 0f;
		}
		if (!m_ScrollView.canMoveVertically)
		{
			localOffset.y = 0f;
		}
		localOffset.z = 0f;

		SpringPanel.Begin(panel.cachedGameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = OnSpringFinished;
	}

	/// <summary>
	/// onFinished is read when the spring stops, so a handler set just after CenterOn still runs.
	/// </summary>
	void OnSpringFinished()
	{
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
