/*
 * Each frame, the target stays active only while this transform's viewport x lies within
 * m_Neighbours of the screen centre, 0.5.
 */
using UnityEngine;

public class UISwipeDynamicDisable : MonoBehaviour
{

    [SerializeField]
    private GameObject m_ObjectToDisable;

    [SerializeField]
    private int m_Neighbours = 2;

    private void Update()
    {
        Vector3 viewPos = UICamera.mainCamera.WorldToViewportPoint(transform.position);
        bool shouldActivate = Mathf.Abs(viewPos.x - 0.5f) < m_Neighbours;        
        m_ObjectToDisable.SetActive(shouldActivate);
    }
}
