/*
 * At Awake, replaces the mesh's bounds with a box of sizeOverride around the original centre, and
 * draws that box as a gizmo: blue normally, cyan when selected.
 */
using UnityEngine;

[RequireComponent( typeof( MeshFilter ) )]
public class MeshBoundsExtender : MonoBehaviour
{
	public Vector3 sizeOverride = new Vector3( 1, 1, 1 );

	void Awake()
	{
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		// Because sharedMesh is changed, every renderer using this mesh asset gets the new bounds.
		Bounds bounds = new Bounds( mesh.bounds.center, sizeOverride );
		mesh.bounds = bounds;
	}

	void OnDrawGizmos()
	{
		OnDrawGizmos( Color.blue );
	}

	void OnDrawGizmos( Color colour )
	{
		Gizmos.matrix = transform.localToWorldMatrix;

		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;

		Gizmos.color = colour;
		Gizmos.DrawWireCube( mesh.bounds.center, sizeOverride );

		Gizmos.matrix = Matrix4x4.identity;
	}

	void OnDrawGizmosSelected()
	{
		OnDrawGizmos( Color.cyan );
	}
}
