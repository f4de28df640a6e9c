/*
 * Turns effect components on or off to match the detected device performance level.
 */
using UnityEngine;

/// <summary>
/// Script that assigns the appropriate quality effects to enabled most visually impressive effects
/// </summary>
public class HighQualityEffectsController : SingletonMonoBehaviour<HighQualityEffectsController>
{
    #region Serialized Variables

    [SerializeField]
    private Behaviour[] m_HighLevelEffects;

    [SerializeField]
    private Behaviour[] m_MediumLevelEffects;

    #endregion

    void Start()
    {

    }

    /// <summary>
    /// Medium effects are enabled only at MEDIUM and high effects only at HIGH. At HIGH the medium
    /// set is switched off, and at any other level both sets are off.
    /// </summary>
    private void OnPerfomanceLevelDetected()
    {
        for (int i = 0; i < m_MediumLevelEffects.Length; i++)
        {
            bool canUseEffect = (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.MEDIUM);
            m_MediumLevelEffects[i].enabled = canUseEffect;
        }

        for (int i = 0; i < m_HighLevelEffects.Length; i++)
        {
            bool canUseEffect = (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH);
            m_HighLevelEffects[i].enabled = canUseEffect;
        }
    }
}
