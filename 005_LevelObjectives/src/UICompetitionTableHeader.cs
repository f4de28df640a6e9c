/*
 * Sets up the table header; on Start it shows one of two title objects according to screen shape.
 */
using UnityEngine;

public class UICompetitionTableHeader : MonoBehaviour
{
    [SerializeField]
    public GameObject m_CurrentScoreRoot;

    [SerializeField]
    public GameObject m_CurrentKudosRoot;

    [SerializeField]
    public UILabel m_CurrentScore;

    [SerializeField]
    public UILabel m_CurrentKudos;

    [SerializeField]
    public UILabel m_CompetitionNameWidescreen;

    [SerializeField]
    public UILabel m_CompetitionDescriptionWidescreen;

    [SerializeField]
    public UILabel m_CompetitionNameSquarescreen;

    [SerializeField]
    public UILabel m_CompetitionDescriptionSquarescreen;

    [SerializeField]
    public UIGrid m_HeaderGrid;

    [SerializeField]
    public UIGrid m_ScoreGrid;

    [SerializeField]
    GameObject m_PhoneTitleObject;

    [SerializeField]
    GameObject m_TabletTitleObject;

    void Start()
    {
        // An aspect below 1.6 picks the tablet title: 4:3 (1.33) gets the tablet one, and 16:9
        // (1.78) gets the phone one.
        if(UICamera.mainCamera.aspect < 1.6f)
        {
            m_PhoneTitleObject.SetActive(false);
            m_TabletTitleObject.SetActive(true);
        }
        else
        {
            m_TabletTitleObject.SetActive(false);
            m_PhoneTitleObject.SetActive(true);
        }
    }
}
