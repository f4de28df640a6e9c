/*
 * Fronts a leaderboard panel. The two string properties read and write the competition-name and
 * personal-best labels directly. PopulateLeaderboardPanel destroys every child under the entries
 * root, attaches fifteen new entry prefab instances there and enables the UIGrid found under the
 * root. No entry data is filled in here.
 */
using UnityEngine;

public class LeaderboardSubPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel m_CompetitionNameLabel;

	[SerializeField]
	private UILabel m_PersonalBestLabel;

	[SerializeField]
	private GameObject m_LeaderboardEntriesRoot;

	[SerializeField]
	private GameObject m_LeaderboardEntryPrefab;

	public string PersonalBest
	{
		get
		{
			return m_PersonalBestLabel.text;
		}
		set
		{
			m_PersonalBestLabel.text = value;
		}
	}

	public string CompetitionName
	{
		get
		{
			return m_CompetitionNameLabel.text;
		}
		set
		{
			m_CompetitionNameLabel.text = value;
		}
	}

	public void PopulateLeaderboardPanel()
	{
		NGUITools.DestroyChildren(m_LeaderboardEntriesRoot.transform);
		for (int i = 0; i < 15; i++)
		{
			GameObject newLeaderboardEntry = Object.Instantiate(m_LeaderboardEntryPrefab);
			Generic.ObjectAttach(newLeaderboardEntry.transform, m_LeaderboardEntriesRoot.transform);
		}
		m_LeaderboardEntriesRoot.GetComponentInChildren<UIGrid>().enabled = true;
	}
}
