// Stand-in for NGUI's UIGeometry: the widget's quad corners in its local space; nothing is drawn from them.
using System.Collections.Generic;
using UnityEngine;

public class UIGeometry
{
	public List<Vector3> verts = new List<Vector3>();

	public bool hasVertices { get { return (verts.Count > 0); } }

	public void Clear ()
	{
		verts.Clear();
	}
}
