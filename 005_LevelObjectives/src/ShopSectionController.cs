/*
 * Collects the StorePanelGroup components beneath this object when it awakes.
 */
using UnityEngine;
using SelnoRelClient;

public class ShopSectionController : MonoBehaviour
{
    private StorePanelGroup[] m_Sections;

    // Use this for initialization
    void Awake()
    {
        m_Sections = GetComponentsInChildren<StorePanelGroup>();
    }
}
