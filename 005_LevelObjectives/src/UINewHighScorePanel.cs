/*
 * Shows a new high score and, optionally, the next trophy rank's card with the score still needed
 * to reach it. The panel closes on click or after a real-time delay; closing deactivates its
 * GameObject and then calls the callback passed in Args.
 */
using System;
using UnityEngine;

public class UINewHighScorePanel : MonoBehaviour
{
    [SerializeField] UILabel m_Score;

    [SerializeField] GameObject m_TargetRankRoot;
    [SerializeField] UILabel m_TargetRankScore;
    [SerializeField] private Transform m_TargetRankCardPlaceholder;

    [SerializeField] float m_AutoCloseSeconds = 3.0f;
    private GameObject m_Self;

    private Action<UINewHighScorePanel> m_OnClose;
    /// <summary>
    /// Absolute realtimeSinceStartup deadline; 0 means no auto-close is pending.
    /// </summary>
    private float m_AutoClose;

    public struct Args
    {
        public long Score;
        public bool ShowNextRank;
        public long ScoreToNextRank;
        public GameLeaderboards.eTrophyRank NextRank;
        public Action<UINewHighScorePanel> m_OnClose;
    }

    private void Awake()
    {
        m_Self = this.gameObject;
    }

    public void Initialise(Args a)
    {
        m_OnClose = a.m_OnClose;
        m_Score.text = UI.FormatScore( a.Score );

        if ( a.ShowNextRank )
        {
            m_TargetRankRoot.SetActive( true );

            string cardName = CardManager.Instance.GetTrophyCardNameByRank( a.NextRank );
            CardDefinition cardDefinition = CardManager.Instance.GetCardByName(cardName);
            string englishName = LocalisationManager.Instance.GetLocalisation(cardDefinition.CardText);
            m_TargetRankScore.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ScoreXToRankY, UI.FormatScore( a.ScoreToNextRank ), englishName.ToUpper());

            CardTemplate cardTemplate = CardManager.Instance.InstantiateCardTemplate( cardDefinition, true );
            Generic.DestroyChildren( m_TargetRankCardPlaceholder.gameObject );
            Generic.ObjectAttach( cardTemplate.transform, m_TargetRankCardPlaceholder.transform );
        }
        else
        {
            m_TargetRankRoot.SetActive( false );
        }

        // Uses unscaled real time, so a paused timeScale doesn't stop it; initialised at 10.0s
        // with the default 3.0s, it closes on the first frame after 13.0s.
        m_AutoClose = Time.realtimeSinceStartup + m_AutoCloseSeconds;
    }
   
    public void OnDisable()
    {
        // Clearing here stops a panel reactivated without Initialise from closing on a stale
        // deadline.
        m_AutoClose = 0;
    }

    private void ClosePanel()
    {
        m_Self.SetActive(false);

        if ( m_OnClose != null ) 
            m_OnClose( this );
        // Dropping the callback means a later close won't call it again.
        m_OnClose = null;
    }

    private void Update()
    {
        if( m_AutoClose != 0 && Time.realtimeSinceStartup > m_AutoClose )
        {
            ClosePanel();
            m_AutoClose = 0;
        }
    }

    public void OnClick()
    { 
        ClosePanel();
    }
}
