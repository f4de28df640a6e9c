/*
 * Builds a vertical-gradient sky: a unit quad in the XY plane cut into verticalSteps horizontal
 * strips, with each row of two vertices coloured by sampling gradient at that height. Awake builds
 * the mesh once and adds its MeshFilter and MeshRenderer, so verticalSteps must be set before
 * then. SetGradient swaps the gradient and sets a flag that makes Update rewrite the vertex
 * colours while the flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkyQuad : MonoBehaviour {
    private Mesh _mesh;

    [Tooltip("This material must support vertex colours to work")]
	public Material material;
	[SerializeField] private Gradient gradient;
	private List<Color> vertexColors;

	private List<List<int>> indices;

	[SerializeField] [Tooltip("As gradients have a maximum number of keys of 8 it may make sense to have this as a multiple of 8")] private int verticalSteps = 32;

	private bool shouldUpdateColours;

	void Awake()
	{
        _mesh = new Mesh();
		List<int> lstTriangles;
		int t;

		List<Vector3> vertices = new List<Vector3>();
		lstTriangles = new List<int>();
		vertexColors = new List<Color>();
		List<Vector2> uvs = new List<Vector2>();
		// generate mesh

		for (int i = 0; i <= verticalSteps; i++) {
			float progress = (float)i / (float)verticalSteps;
			vertices.Add( new Vector3(-0.5f, progress - 0.5f, 0f));
			vertices.Add( new Vector3(0.5f, progress - 0.5f, 0f));

			uvs.Add(new Vector2(0f, progress));
			uvs.Add(new Vector2(1f, progress));

			// This initialises the colours in the mesh to white and the transparency to 1
			vertexColors.Add(Color.white);
			vertexColors.Add(Color.white);
			
			if (i > 0) {
				// t is the left vertex of the previous row; left indices are even, right ones odd.
				// Steps of 32 give 33 rows, 66 vertices and 64 triangles.
				t = (i - 1) * 2;
				lstTriangles.Add(t);
				lstTriangles.Add(t + 3);
				lstTriangles.Add(t + 1);

				lstTriangles.Add(t);
				lstTriangles.Add(t + 2);
				lstTriangles.Add(t + 3);
			}
		}

		_mesh.SetVertices(vertices);
		_mesh.SetUVs(0, uvs);
		_mesh.SetTriangles(lstTriangles.ToArray(), 0);
		_mesh.RecalculateNormals();

		// UpdateColourList assigns by index, so the white entries added above must already fill
		// all 2 × (verticalSteps + 1) slots.
		UpdateColourList();

		_mesh.SetColors(vertexColors);
		
		gameObject.AddComponent<MeshFilter>().mesh = _mesh;
		MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
		renderer.material = material;
		renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
	}

    [ContextMenu("Update Colours")]
    private void UpdateVertexColours() {
        UpdateColourList();
        _mesh.SetColors(vertexColors);
    }

	private void UpdateColourList() {
		for (int i = 0; i <= verticalSteps; i++) {
			// The bottom row samples the gradient at 0 and the top row at 1.
			Color col = gradient.Evaluate((float)i/(float)verticalSteps);
			vertexColors[i*2] = col;
			vertexColors[i*2 + 1] = col;
		}
    }

    public void SetGradient(Gradient gradient)
    {
        shouldUpdateColours = true;
        this.gradient = gradient;
    }

    private void Update()
    {
        if (shouldUpdateColours)
            UpdateVertexColours();
    }

    public void OnDrawGizmos() {
        DrawGizmos(false);
    }

    public void OnDrawGizmosSelected() {
        DrawGizmos(true);
    }

    private void DrawGizmos(bool selected) {
        // Edit-mode-only outline of the quad's unit extent, drawn stronger when selected.
        if (!Application.isPlaying) {
            float alpha = selected ? 0.6f : 0.2f;
            Gizmos.color = new Color(0, 0, 1, alpha);
            Gizmos.matrix = this.transform.localToWorldMatrix;
            Gizmos.DrawCube(new Vector3(0, 0, 0), new Vector3(1, 1, 0));
        }
    }
}
