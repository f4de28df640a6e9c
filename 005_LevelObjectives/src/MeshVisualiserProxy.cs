/*
 * In edit mode only, rebuilds a MeshVisualiser from the assigned prefab every Update and draws it
 * at this transform plus a local offset, previewing the prefab without instantiating it. Gizmo
 * boxes show the model bounds, fainter when the object is not selected.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshVisualiserProxy : MonoBehaviour
{
	/// <summary>
	/// Created lazily on the first edit-mode Update that has a prefab set; until then gizmos draw
	/// nothing.
	/// </summary>
	MeshVisualiser m_Visualiser;

	[SerializeField] GameObject m_VisualisePrefab;

	[SerializeField] Vector3 m_VisualisationOffset;

	#region 
	public GameObject VisualisePrefab
	{
		get { return m_VisualisePrefab; }
	}

	public Matrix4x4 VisualisationWorldToLocalMatrix
	{
		get { return transform.worldToLocalMatrix * Matrix4x4.TRS( m_VisualisationOffset, Quaternion.identity, Vector3.one ); }
	}

	public Matrix4x4 VisualisationLocalToWorldMatrix
	{
		// The offset is applied in local space before the transform, so it follows this object's
		// rotation and scale.
		get { return transform.localToWorldMatrix * Matrix4x4.TRS( m_VisualisationOffset, Quaternion.identity, Vector3.one ); }
	}

	#endregion

	void Update()
	{
		if( !Application.isPlaying && m_VisualisePrefab != null )
		// Create the model list
		{
			if( m_Visualiser == null )
				m_Visualiser = new MeshVisualiser();
			else
				m_Visualiser.DestroyMeshes();

			m_Visualiser.BuildGameObject( m_VisualisePrefab, m_VisualisePrefab.transform.worldToLocalMatrix );
			m_Visualiser.DrawMeshes( VisualisationLocalToWorldMatrix );
		}
	}

	public void OnDrawGizmos()
	{
		OnDrawGizmos( false );
	}

	public void OnDrawGizmosSelected()
	{
		OnDrawGizmos( true );
	}

	void OnDrawGizmos( bool selected )
	{
		if( m_Visualiser != null )
		{
			// Draw the bounding boxes for reference
			Color colour = selected ? Color.cyan : Color.blue;
			// Alpha is 0.5 when selected and 0.1 otherwise, so unselected proxies show only faint
			// boxes.
			colour.a = selected ? 0.5f : 0.1f;
			m_Visualiser.DrawGizmos( colour, VisualisationLocalToWorldMatrix );
		}
	}
}
