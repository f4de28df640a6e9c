/*
 * An end-of-run page that exposes its two labels as text properties. When shown, it displays a
 * congratulation message and rebuilds the leaderboard list with a fixed number of fresh rows.
 * Continuing, by button or by back, hands control to the page's delegate through Next.
 */
using UnityEngine;

public class EndFlowLeaderboardScreen : EndFlowPage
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

	protected override string m_ScreenName
	{
		get
		{
			return base.name;
		}
	}

	public void OnContinuePressed()
	{
		Next();
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Congratulations), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.QualifiedCongratulations));
		// Existing rows are destroyed first, so showing the page again does not stack entries.
		// Fifteen new prefab instances are then attached under the root, and the grid is enabled
		// to lay them out.
		NGUITools.DestroyChildren(m_LeaderboardEntriesRoot.transform);
		for (int i = 0; i < 15; i++)
		{
			GameObject newChild = Object.Instantiate(m_LeaderboardEntryPrefab);
			Generic.ObjectAttach(newChild.transform, m_LeaderboardEntriesRoot.transform);
		}
		m_LeaderboardEntriesRoot.GetComponentInChildren<UIGrid>().enabled = true;
	}
}
