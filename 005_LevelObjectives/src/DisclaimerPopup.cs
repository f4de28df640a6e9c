/*
 * Declares a singleton UI screen identified by the name DisclaimerPopup.
 */
using UnityEngine;

public class DisclaimerPopup : UISingletonScreen<DisclaimerPopup>
{
    protected override string m_ScreenName
    {
        get { return "DisclaimerPopup"; }
    }
}
