/*
 * Gives a renderer its own copy of its material with a chosen render queue, so the original shared
 * material is left unchanged. In play mode the copy is set as the instance material, and in edit
 * mode as the shared material.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour {
    public int renderQueue = 3000;

    public bool showLiveChanges;

    Material m_material;

    void Start() {
        Renderer r = GetComponent<Renderer>();
        if (r == null) {
            var ps = GetComponent<ParticleSystem>();
            if (ps != null)
                r = ps.GetComponent<Renderer>();
        }
        if (r != null) {
            m_material = new Material(r.sharedMaterial);
            m_material.renderQueue = renderQueue;
            if (Application.isPlaying) {
                r.material = m_material;
            }
            else {
                r.sharedMaterial = m_material;
            }
        }
    }

    /// <summary>
    /// When showLiveChanges is set, editing renderQueue in the inspector during play builds a fresh
    /// material copy.
    /// </summary>
    void OnValidate() {
        if (showLiveChanges && Application.isPlaying)
            Start();
    }
}
