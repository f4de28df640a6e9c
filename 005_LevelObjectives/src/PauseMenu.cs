/*
 * Singleton front for the default pause screen. Show and Hide forward only when the screen's
 * showing state differs, IsActive reports that state, and Awake logs an error if the screen
 * reference is unassigned.
 */
using UnityEngine;

public class PauseMenu : SingletonMonoBehaviour<PauseMenu>
{
    [SerializeField]
    private PauseScreenDefault m_DefaultScreen;

    public override void Awake()
    {
        base.Awake();

        if(m_DefaultScreen == null)
        {
            Debug.LogError("DefaultScreen not set up");
        }
    }

    public void Show(IPauseScreenDelegate sd)
    {
        if (!m_DefaultScreen.showing)
        {
            m_DefaultScreen.ShowMenu(sd);
        }
    }
    
    public void Hide()
    {
        if (m_DefaultScreen.showing)
        {
            m_DefaultScreen.HideMenu();
        }
    }

    public bool IsActive()
    {
        return m_DefaultScreen.showing;
    }
}
