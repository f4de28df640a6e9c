/*
 * Places a UI panel at a target transform every frame, shifts it by pivot flags and by the
 * target's own bounds, and then moves it so its bounding box stays inside the camera viewport.
 * Init caches the transform, camera and widget bounds once. SetData stores the target and pivot
 * and works out the target-relative offset. UpdatePosition runs on enable and on every Update: it
 * resets to the target, applies pivot and offset, then clamps the bottom-left and top-right
 * corners in turn through Solve. OnDisable clears target, offset and pivot, so SetData is needed
 * again after re-enabling.
 */
using System;
using System.Linq;
using UnityEngine;

public class ScreenClampedPanel : MonoBehaviour {
	// Pivot Allow
	[Serializable, Flags]
	public enum ePivot {
		None	= 0,
		Top		= 1 << 0,
		Bot		= 1 << 1,
		Left	= 1 << 2,
		Right	= 1 << 3,
	}

	// Private Vars
	private Camera m_Camera;
	private Transform m_Transform;
	private Transform m_Target;
	private Vector3 m_Offset = Vector3.zero;
	private Bounds m_Bounds = new Bounds();
	private ePivot m_Pivot;

	// Functions
	private void OnEnable() {
		Init();
		UpdatePosition();
		UIUtil.PlayTweens(gameObject, true);
	}

	/// <summary>
	/// Without a new SetData call, the next OnEnable places the panel at world zero with no pivot
	/// shift or offset.
	/// </summary>
	private void OnDisable() {
		m_Target = null;
		m_Offset = Vector3.zero;
		m_Pivot = ePivot.None;
	}
	private void Update() {
		UpdatePosition();
	}

	public void SetData( Transform target, ePivot pivot ) {
		Init();

		m_Pivot = pivot;
		m_Target = target;
		CalculateOffset();
		UIUtil.PlayTweens(gameObject, true);
	}

	/// <summary>
	/// The bounds are measured only on the first call, so a later change in the panel's content
	/// size is not picked up.
	/// </summary>
	private void Init() {
		if ( m_Transform == null ) {
			m_Transform = transform;
			m_Camera = NGUITools.FindCameraForLayer( gameObject.layer );
			m_Bounds = NGUIMath.CalculateRelativeWidgetBounds( m_Transform, true );
		}
	}

	private void UpdatePosition() {
		// Get standardized position
		m_Transform.position = m_Target == null ? Vector3.zero : m_Target.position;

		// Work out offsets
		Vector3 pos_top;
		Vector3 pos_bot;
		{
			// Get our width and height
			pos_top		= ( Vector3.right * m_Bounds.extents.x ) + ( Vector3.up * m_Bounds.extents.y ) + m_Bounds.center;
			pos_bot		= ( Vector3.left * m_Bounds.extents.x ) + ( Vector3.down * m_Bounds.extents.y ) + m_Bounds.center;

			// Adjust from pivot
			if ( ( m_Pivot & ePivot.Top ) == ePivot.Top ) {
				// With Top set, the panel drops by half its height, so its top edge sits on the
				// anchor point.
				m_Transform.localPosition += Vector3.down * m_Bounds.extents.y;
			}
			if ( ( m_Pivot & ePivot.Bot ) == ePivot.Bot ) {
				m_Transform.localPosition += Vector3.up * m_Bounds.extents.y;
			}
			if ( ( m_Pivot & ePivot.Left ) == ePivot.Left ) {
				m_Transform.localPosition += Vector3.right * m_Bounds.extents.x;
			}
			if ( ( m_Pivot & ePivot.Right ) == ePivot.Right ) {
				m_Transform.localPosition += Vector3.left * m_Bounds.extents.x;
			}

			// Add offset from target
			m_Transform.localPosition += m_Offset;
		}

		// Clamp to screen space
		Solve( pos_bot );
		Solve( pos_top );
	}

	/// <summary>
	/// Moves the panel so the given corner is on the anchor point and converts that point to
	/// viewport space, where 0 to 1 covers the screen. It clamps x and y, maps the point back to
	/// parent-local space, and removes the corner again. For example, a corner at viewport x 1.2 is
	/// clamped to 1.0, which pulls the panel left until that corner meets the right edge.
	/// </summary>
	private void Solve( Vector3 csol ) {
		// Adjust to offset
		m_Transform.localPosition += csol;

		Vector3 world_pos	= m_Transform.position;

		// Change from world to viewport
		Vector3 clamped_pos	= m_Camera.WorldToViewportPoint( world_pos );
		clamped_pos.x = Mathf.Clamp01( clamped_pos.x );
		clamped_pos.y = Mathf.Clamp01( clamped_pos.y );

		// Set back to world position
		world_pos = m_Camera.ViewportToWorldPoint( clamped_pos );

		// Set local position and remove offset
		Vector3 loc_pos = m_Transform.parent.InverseTransformPoint( world_pos );
		// Depth is flattened so the panel stays on its parent's plane.
		loc_pos.z = 0f;
		m_Transform.localPosition = loc_pos - csol;
	}

	/// <summary>
	/// The offset starts at the centre of the target's bounds and moves to one of its edges. With
	/// Top, it goes down by the target's half height; together with the panel's own Top shift, this
	/// puts the panel's top edge on the target's bottom edge.
	/// </summary>
	private void CalculateOffset() {
		m_Offset = Vector3.zero;
		if ( m_Target != null ) {
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds( m_Target, true );
			m_Offset = b.center;

			if ( ( m_Pivot & ePivot.Top ) == ePivot.Top ) {
				m_Offset += Vector3.down * b.extents.y;
			}
			if ( (m_Pivot & ePivot.Bot) == ePivot.Bot ) {
				m_Offset += Vector3.up * b.extents.y;
			}
			if ( ( m_Pivot & ePivot.Left ) == ePivot.Left ) {
				m_Offset += Vector3.right * b.extents.x;
			}
			if ( (m_Pivot & ePivot.Right) == ePivot.Right ) {
				m_Offset += Vector3.left * b.extents.x;
			}
		}
	}
}
