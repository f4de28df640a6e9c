/*
 * Popup that can run a one-shot callback when it is hidden.
 */
using GameLeaderboards;
using System;
using UnityEngine;

public class QualifierStageCompletePopup : UISingletonScreen<QualifierStageCompletePopup>
{
    protected override string m_ScreenName
    {
        get { return name;  }
    }

    Action m_onClose;
    public override void ShowMenu()
    {
        base.ShowMenu();
    }

    public void ShowMenu(Action onClose)
    {
        ShowMenu();
        m_onClose = onClose;
    }

    public override void HideMenu()
    {
        base.HideMenu();

        if (m_onClose != null)
        {
            // The field is cleared before the call, so the callback runs only once, and a callback
            // that reopens the popup with a new callback keeps that new one.
            var a = m_onClose;
            m_onClose = null;
            a();
        }
    }
}
