/*
 * Fills one leaderboard tile from an entry, showing the name, the formatted score and a picture
 * looked up by the entry's network user id.
 */
using UnityEngine;
using SelnoRelClient.Leaderboards.Standard;

public class UILeaderboardPlayerScore : MonoBehaviour {
	[SerializeField] private UISprite m_CurrentPlayerBanner;
	[SerializeField] private UISprite m_PlayerIconFrame;

	[SerializeField] private UITexture m_PlayerIcon;
	[SerializeField] private UILabel m_PlayerName;
	[SerializeField] private UILabel m_PlayerScore;

	// Colors - also quite dodgy
	[SerializeField] private Color m_CurrentPlayerTextTint;
	[SerializeField] private Color m_OtherPlayerFrameTint;
	// Use this for initialization

	public void Initialise(LeaderboardEntry lbPlayerEntry)
	{
		// The banner shows only when the entry's id matches the connected user, as on the entry
		// the controller re-adds.
		m_CurrentPlayerBanner.gameObject.SetActive(lbPlayerEntry.User.NetworkUserId == FacebookLoginManager.Singleton.facebookConnectedUserId);		

		m_PlayerName.text = lbPlayerEntry.User.DisplayName;
		m_PlayerScore.text = UI.FormatScore(lbPlayerEntry.Score);

		// Requires a FacebookPicture component on the icon object.
		m_PlayerIcon.gameObject.GetComponent<FacebookPicture>().showPictureForUser(lbPlayerEntry.User.NetworkUserId);
	}
}
