/*
 * End-of-flow page that shows a competition name and a score in two labels, which callers set
 * through string properties; continuing advances the flow.
 */
using UnityEngine;

public class QualifierStageCompleteEndPage : EndFlowPage
{
    [SerializeField]
    private UILabel m_CompetitionNameLabel;

    [SerializeField]
    private UILabel m_ScoreLabel;
    
    /// <summary>
    /// Reads and writes go straight to the label, so the label must be assigned.
    /// </summary>
    public string ScoreLabel
    {
        get { return m_ScoreLabel.text; }
        set { m_ScoreLabel.text = value; }
    }

    public string CompetitionName
    {
        get { return m_CompetitionNameLabel.text; }
        set { m_CompetitionNameLabel.text = value; }
    }

    protected override string m_ScreenName
    {
        get { return name; }
    }

    public void OnContinuePressed()
    {
        Next();
    }
}
