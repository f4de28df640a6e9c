using UnityEngine;

/// <summary>
/// Scrolls a texture of this object's renderer at a constant rate, e.g. a moving carpet.
/// </summary>
public class AnimateUVs : MonoBehaviour
{
    [SerializeField]
    private int m_MaterialIndex;

    [SerializeField]
    private Vector2 m_UVAnimationRate = new Vector2( 1.0f, 0.0f );

    [SerializeField]
    private string m_TextureName = "_MainTex";

    private Renderer m_Renderer;
    private Vector2 m_UVOffset = Vector2.zero;

    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    void LateUpdate()
    {
        m_UVOffset += m_UVAnimationRate * Time.deltaTime;

        if ( m_Renderer != null && m_Renderer.enabled )
        {
            m_Renderer.materials[m_MaterialIndex].SetTextureOffset( m_TextureName, m_UVOffset );
        }
    }
}
