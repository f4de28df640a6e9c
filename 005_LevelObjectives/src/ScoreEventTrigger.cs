/*
 * Turns a fired trigger into a named score event. Static listeners get the raw trick name, then
 * the score controller receives the localised name, score and style as a trick.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class ScoreEventTrigger : TriggerBase
{
    public delegate void ScoreEvent(string trickName);
    public static event ScoreEvent OnScoreEvent = null;

    [SerializeField, UILocalisation]
    private string m_Trickname;
    [SerializeField]
    private int m_Score;
    [SerializeField, LabelStyle(true)]
    private int m_StyleIndex;
    [SerializeField, Tooltip("Tick if this should triger the destruction derby perk")]
    private bool m_isDestructable;

    public override void OnTrigger()
    {
        base.OnTrigger();

        if(m_Triggered)
        {
            FireScoreEvent(m_Trickname, m_Score, m_StyleIndex);
        }
    }

    /// <summary>
    /// No trick definition is passed, so the trick counts toward falloff and the display but is not
    /// added to the combo list.
    /// </summary>
    public static void FireScoreEvent(string trickName, float cScore, int m_Style)
    {
        if (OnScoreEvent != null)
        {
            OnScoreEvent(trickName);
        }

        SingletonMonoBehaviour<ScoreController>.Instance.AddTrick( SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( trickName ), cScore, m_Style );
    }
}
