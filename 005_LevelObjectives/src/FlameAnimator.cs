/*
 * Scrolls a UITexture horizontally by moving its UV rect at m_MovementSpeed units per second,
 * writing back a cached copy of the rect.
 */
using UnityEngine;

public class FlameAnimator : MonoBehaviour
{
    [SerializeField]
    private float m_MovementSpeed;

    private UITexture m_Texture;
    private Rect m_UVRect;

    private void Awake()
    {
        m_Texture = GetComponent<UITexture>();
        m_UVRect = m_Texture.uvRect;
    }

    private void Update()
    {
        float stepBy = Time.deltaTime * m_MovementSpeed;
        m_UVRect.x += stepBy;
        m_Texture.uvRect = m_UVRect;
    }
}
