using UnityEngine;

/// <summary>
/// The screen every game screen derives from. It adds the back button: each screen that comes to
/// the top hands over its BackButton, and FireBackButton runs the one handed over last.
/// </summary>
public class UIScreen : UIScreenBase
{
    // Static Variables
    private static BackButtonCallback sm_BackButtonCallback = null;

    /// <summary>
    /// Runs the back button of the screen that came to the top last. GameStateBase calls it on
    /// TopScreen when the device back button is pressed.
    /// </summary>
    public void FireBackButton()
    {
        if (sm_BackButtonCallback != null)
        {
            sm_BackButtonCallback();
        }
        else
        {
            BackButton();
        }
    }

    /// <summary>
    /// ShowMenu passes the screen's own BackButton, and HideMenu passes the BackButton of the screen
    /// it returns to.
    /// </summary>
    protected override void SetBackButton(BackButtonCallback _Callback)
    {
        sm_BackButtonCallback = _Callback;
    }
}
