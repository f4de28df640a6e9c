using UnityEngine;
using LevelObjectives;

/// <summary>
/// The screen over the level intro cameras. It names the objective whose cameras are showing.
/// </summary>
public class CameraObjectiveIntroScreen : UISingletonScreen<CameraObjectiveIntroScreen>
{
	public const string kShowObjectiveGroup = "ShowObjective";

	[SerializeField]
	private UILabel m_ObjectiveLabel;

	[SerializeField]
	[Tooltip("Optional; its ShowObjective group plays each time another objective is shown.")]
	private TweenGroupController m_TweenController;

	private LevelObjectiveInstance m_CurrentObjective;

	protected override string m_ScreenName
	{
		get
		{
			return this.name;
		}
	}

	/// <summary>
	/// The objective shown, or null.
	/// </summary>
	public LevelObjectiveInstance CurrentObjective
	{
		get
		{
			return m_CurrentObjective;
		}
	}

	public void ShowObjective(LevelObjectiveInstance objective)
	{
		m_CurrentObjective = objective;
		m_ObjectiveLabel.text = objective != null ? objective.GetFormattedAutomatic() : string.Empty;

		if (m_TweenController != null)
		{
			m_TweenController.Reset();
			m_TweenController.PlayTweenGroupForward(kShowObjectiveGroup, true);
		}
	}

	public void ClearObjective()
	{
		m_CurrentObjective = null;
		m_ObjectiveLabel.text = string.Empty;
	}
}
