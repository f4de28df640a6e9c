/*
 * Achievement that adds one to its progress for each completed objective marked as a bonus.
 * Activation subscribes to level start and end and looks up the objective manager. Level start
 * attaches the completion handler and level end detaches it, so only completions within a level
 * count.
 */
using UnityEngine;
using FFAchievements;
using LevelObjectives;

[CreateAssetMenu(menuName = "Achievements/Bonus Missions")]
public class BonusMissionsAchievement : FFAchievementData
{
	private LevelObjectiveMgr levelObjectiveMgr;

	protected override void OnActivated()
	{
		SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += OnLevelWillStart;
		SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd += OnLevelDidEnd;
		levelObjectiveMgr = SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectiveMgr>();
	}
	
	void OnLevelWillStart ()
	{
		levelObjectiveMgr.OnObjectiveCompleted += OnObjectiveCompleted;
	}

	void OnLevelDidEnd ()
	{
		levelObjectiveMgr.OnObjectiveCompleted -= OnObjectiveCompleted;
	}

	public override void OnDeactivated()	
	{
		SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart -= OnLevelWillStart;
		SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd -= OnLevelDidEnd;
		// Detaching here as well covers deactivation in the middle of a level.
		levelObjectiveMgr.OnObjectiveCompleted -= OnObjectiveCompleted;
	}

	void OnObjectiveCompleted (LevelObjectiveInstance objective, bool didSucceed)
	{
		// Counts every completed bonus objective, whatever didSucceed says.
		if (objective.Definition.IsBonusObjective)
		{
			IncrementProgress(1);
		}
	}
}
