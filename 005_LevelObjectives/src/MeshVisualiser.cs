/*
 * Gathers meshes with their matrices and materials from a GameObject hierarchy into a model list,
 * then draws them with Graphics.DrawMesh or as gizmo boxes under a caller-supplied model-to-world
 * matrix. BuildGameObject walks mesh renderers and skinned renderers (baked into new meshes). It
 * also recurses into MeshVisualiserProxy and ProxyPrefab prefabs, composing matrices so that every
 * model lands in the space given by WorldToLocal. DestroyMeshes frees only the baked meshes and
 * empties the list, so it must come before a rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshVisualiser
{
	/// <summary>
	/// One drawable: matrix maps mesh space into the visualiser's model space, and destroyMesh
	/// marks meshes this class created.
	/// </summary>
	public struct Model
	{
		public Mesh mesh;
		public Matrix4x4 matrix;
		public List<Material> materials;
		public bool destroyMesh;
	}

	/// <summary>
	/// Models accumulate across BuildGameObject calls until DestroyMeshes clears them.
	/// </summary>
	List<Model> m_Models = new List<Model>( 0 );

	public int modelCount
	{
		get { return m_Models.Count; }
	}

	public void AddModel( Model model )
	{
		m_Models.Add( model );
	}

	public void BuildGameObject( GameObject instance, Matrix4x4 WorldToLocal )
	{
		// For each mesh renderer
		foreach( Component c in instance.GetComponentsInChildren( typeof( MeshRenderer ), true ) ) 
		{
			MeshRenderer renderer = (MeshRenderer)c;

			// Take mesh and add to model list
			if( renderer.enabled == false )
				continue;

			Mesh mesh = renderer.GetComponent<MeshFilter>().sharedMesh;
			if( mesh != null )
			{
				m_Models.Add( new Model()
					{
						mesh = mesh,
						matrix = WorldToLocal * renderer.transform.localToWorldMatrix,
						materials = new List<Material>( renderer.sharedMaterials ),
						destroyMesh = false,
					}
				);
			}
			else
			{
				Debug.LogWarning( "Unable to add MeshFilter " + renderer.name + " from " + instance, renderer.gameObject );
			}
		}

		// For each skin mesh renderer
		foreach( Component c in instance.GetComponentsInChildren( typeof( SkinnedMeshRenderer ), true ) ) 
		{
			SkinnedMeshRenderer renderer = (SkinnedMeshRenderer)c;
			if( renderer.enabled == false )
				continue;

			// Take mesh, make a new mesh and add to model list (delete when finished)
			Mesh mesh = new Mesh();
			renderer.BakeMesh( mesh );

			m_Models.Add( new Model()
				{
					mesh = mesh,
					matrix = WorldToLocal * renderer.transform.localToWorldMatrix,
					materials = new List<Material>( renderer.sharedMaterials ),
					destroyMesh = true,
				}
			);
		}

		foreach( MeshVisualiserProxy i in instance.GetComponentsInChildren<MeshVisualiserProxy>( true ) )
		{
			if( i.enabled == false )
				continue;
			if( i.VisualisePrefab == false )
				continue;			

			Matrix4x4 localToWorld = i.VisualisationLocalToWorldMatrix;
			Matrix4x4 worldToLocal = i.VisualisePrefab.transform.worldToLocalMatrix;

			// The nested prefab's world positions go first into its own root's local space, then
			// through the proxy's offset transform, then into the outer WorldToLocal, so its
			// models share the outer models' space.
			BuildGameObject( i.VisualisePrefab, WorldToLocal * localToWorld * worldToLocal );
		}

		foreach( ProxyPrefab i in instance.GetComponentsInChildren( typeof( ProxyPrefab ), true ) )
			if( i.enabled && i.prefab && i.gameObject.activeSelf)
				BuildGameObject( i.prefab, WorldToLocal * i.transform.localToWorldMatrix * i.prefab.transform.worldToLocalMatrix );
	}

	public void DestroyMeshes()
	{
		foreach( Model i in m_Models )
			if( i.destroyMesh )
				GameObject.DestroyImmediate( i.mesh );

		m_Models.Clear();
	}

	public void DrawMeshes( Matrix4x4 ModelToWorld )
	{
		foreach( Model m in m_Models )
			for( int i = 0; i < m.mesh.subMeshCount; ++i )
				Graphics.DrawMesh( m.mesh, ModelToWorld*m.matrix, i < m.materials.Count ? m.materials[ i ] : null, 0, null, i );
	}

	public void DrawGizmos( Color colour, Matrix4x4 ModelToWorld )
	{
		Gizmos.color = colour;
		foreach( Model m in m_Models )
		{
			Gizmos.matrix = ModelToWorld*m.matrix;
			Bounds bounds = m.mesh.bounds;
			// Uses each mesh's local bounds under the gizmo matrix, so the boxes rotate and scale
			// with the model.
			Gizmos.DrawCube( bounds.center, m.mesh.bounds.size );
		}
		// Resets the gizmo matrix so later gizmo drawing is not left in this model's space.
		Gizmos.matrix = Matrix4x4.identity;
	}

	public void DrawGizmos( Matrix4x4 ModelToWorld )
	{
		// Same as the overload above, but draws in whatever Gizmos.color is current.
		foreach( Model m in m_Models )
		{
			Gizmos.matrix = ModelToWorld * m.matrix;
			Bounds bounds = m.mesh.bounds;
			Gizmos.DrawCube( bounds.center, m.mesh.bounds.size );
		}
		Gizmos.matrix = Matrix4x4.identity;
	}

	public Bounds GetModelBounds()
	{
		Bounds bounds = new Bounds();

		// An empty list yields a zero-size box at the origin. Otherwise each mesh's own local
		// bounds are combined without applying the model matrices.
		if( m_Models.Count < 1 )
			return bounds;
		else if( m_Models.Count == 1 )
			return m_Models[ 0 ].mesh.bounds;
		else
		{
			bounds = m_Models[0].mesh.bounds;
			for( int i = 1; i < m_Models.Count; ++i )
				bounds.Encapsulate( m_Models[ i ].mesh.bounds );
			return bounds;
		}
	}
}
