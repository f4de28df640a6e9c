/*
 * After the camera renders, draws each assigned, initialized spline as connected GL line segments,
 * using a material built on the Hidden/Internal-Colored shader.
 */
using UnityEngine;

public class GLCurvyRenderer : MonoBehaviour
{
    public CurvySplineBase[] Splines;
    public Color[] Colors;

    Vector3[] positions;
    Material lineMaterial;
    
    private void AddMaterial()
    {
        // The material is created once, hidden from the hierarchy and from saving, and reused on
        // later frames.
        if (!lineMaterial)
        {
            lineMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    void OnPostRender()
    {
        if (Splines.Length == 0)
        {
            return;
        }
        
        for (int i = 0; i < Splines.Length; i++)
        {
            var spline = Splines[i];
            // A spline with no matching entry in Colors falls back to green.
            var color = i >= Colors.Length ? Color.green : Colors[i];

            if (spline && spline.IsInitialized)
            {
                positions = spline.GetApproximation();

                AddMaterial();
        
                lineMaterial.SetPass(0);
                GL.Begin(GL.LINES);
                GL.Color(color);
                // Each pair of consecutive approximation points forms one segment, so fewer than
                // two points draw nothing.
                for (int k = 1; k < positions.Length; ++k)
                {
                    GL.Vertex(positions[k - 1]);
                    GL.Vertex(positions[k]);
                }
                GL.End();
            }
        }
    }
}
