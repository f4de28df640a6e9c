/*
 * Shows the player's first pending leaderboard reward: the competition's localised name, the
 * score, a trophy card for the rank and a rank-dependent sound. Pressing collect hands the reward
 * to LeaderboardController, hides the screen and queues a follow-up message of type
 * kMessageTypeName. As an IMessage, the popup is shown by the message system only while
 * ReadyToDisplayMessage reports pending rewards.
 */
using UnityEngine;
using GameLeaderboards;
using MessageScreens;
using Competitions;

using Trophy = GameLeaderboards.LeaderboardController.PendingReward;
public class TrophyCollectPopup : UISingletonScreen<TrophyCollectPopup>, IMessage
{
    [SerializeField] private UILabel m_CompetitionName;
    [SerializeField] private UILabel m_Score;
    [SerializeField] private UILabel m_TrophyRankName;
    [SerializeField] private Transform m_RankPlaceholder;

    [SerializeField] FFPooledAudio.FFSoundMarker m_GoldTrophySound;
    [SerializeField] FFPooledAudio.FFSoundMarker m_SilverTrophySound;
    [SerializeField] FFPooledAudio.FFSoundMarker m_BronzeTrophySound;
    [SerializeField] FFPooledAudio.FFSoundMarker m_NoRankTrophySound;

    [Header("~Debug~")]
    [Tooltip("Set to a value between 1 and 10 to test  Trophy Card display")]
    [SerializeField] private int m_OverrideRank;
    
    Trophy m_CurrentTrophy;
    public static string kMessageTypeName = "TrophyCollect";

    protected override string m_ScreenName { get { return name; } }

    public override void ShowMenu()
    {
        base.ShowMenu();

        // Gather data from current competition completion
        var playerTrophies = LeaderboardController.Instance.GetPendingRewardsForUser();
        if (playerTrophies.Count > 0) {
            // Only the first pending reward is shown here, and any others stay pending for later
            // showings.
            m_CurrentTrophy = playerTrophies[0];
        }
        TrackLevelData lvl_data = CompetitionController.Instance.DataClient.LoadCompetitionDataByName(m_CurrentTrophy.TrackLevelName);

        // Set UI metadata
        if (lvl_data != null)
            m_CompetitionName.text = LocalisationManager.Instance.GetLocalisation(lvl_data.LocalisedName);
        else
            Debug.LogError("Trophy for invalid competition: "+m_CurrentTrophy.TrackLevelName);
        // Formats with group separators and no decimals, so 1234567 shows as 1,234,567 under a
        // culture that uses commas.
        m_Score.text = m_CurrentTrophy.HighScore.ToString("#,0");

        // Load trophy card
        Generic.DestroyChildren(m_RankPlaceholder.gameObject);
        string trophy_name = CardManager.Instance.GetTrophyCardNameByRank(m_CurrentTrophy.TrophyRank);
        // A debug override from 1 to 10 replaces only the card, and the sound below still follows
        // the real rank.
        if (m_OverrideRank >= 1 && m_OverrideRank <= 10) {
            trophy_name = CardManager.Instance.GetTrophyCardNameByRank(m_OverrideRank);
        }
        CardDefinition card_def = CardManager.Instance.GetCardByName(trophy_name);

        // Rank 1 plays the gold sound, 2 silver and 3 bronze, and every other rank plays the
        // no-rank sound.
        switch (m_CurrentTrophy.TrophyRank)
        {
            case 1:
                m_GoldTrophySound.Play(); break;
            case 2:
                m_SilverTrophySound.Play(); break;
            case 3:
                m_BronzeTrophySound.Play(); break;
            default:
                m_NoRankTrophySound.Play(); break;
        }

        if (card_def != null)
        {
            var trophy_card_view = CardManager.Instance.InstantiateCardTemplate(card_def, true);
            Generic.ObjectAttach(trophy_card_view.transform, m_RankPlaceholder);
            m_TrophyRankName.text = LocalisationManager.Instance.GetLocalisation(card_def.CardText);
        }
        else
        {
            Debug.LogError("Invalid trophy card: "+trophy_name);
        }
    }

    public void OnCollectPressed()
    {
        // Give user the Hi-Score token
        LeaderboardController.Instance.HandleUserCollection(m_CurrentTrophy);
        HideMenu();

        // Open yay message
        MessageManager.Instance.CreateMessage(kMessageTypeName);
    }

    public override void HideMenu()
    {
        base.HideMenu();
    }

    public void MessageSetup(MessageManager.MessageData data)
    {}

    public bool ReadyToDisplayMessage()
    {
        return LeaderboardController.Instance.HasPendingRewardsForUser();
    }

    public void OnMessageManagerWillShow()
    {}

    public void OnTestMessage(out object data)
    {
        data = null;
    }
}
