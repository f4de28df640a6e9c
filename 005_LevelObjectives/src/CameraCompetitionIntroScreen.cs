/*
 * Provides a UI screen whose screen name is its GameObject's name.
 */
using UnityEngine;

public class CameraCompetitionIntroScreen : UISingletonScreen<CameraCompetitionIntroScreen>
{
    protected override string m_ScreenName
    {
        get
        {
            return this.name;
        }
    }
}
