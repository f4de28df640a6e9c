/*
 * Holds the outcome of one played level: the launch arguments, score, kudos, sparks, the reason
 * play ended and three objective lists. XP is worked out once, in the constructor, and cannot
 * change afterwards.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using static GameStates.PlayLevelState;
using LevelObjectives;
using System;
using System.Collections.Generic;
using System.Linq;

public class LevelResults
{
	/// <summary>
	/// CalculateXPEarned runs last because it reads CompletedObjectives, which must already be
	/// assigned. A null completed list makes the Count call throw.
	/// </summary>
	public LevelResults(Args playLevelArgs, long score, long kudos, int sparks, eEndReason endReason, IList<LevelObjectiveInstance> allObjectives, IList<LevelObjectiveInstance> revealedObjectives, IList<LevelObjectiveInstance> completedObjectives)
	{
		this.PlayLevelArgs = playLevelArgs;
		this.Score = score;
		this.Kudos = kudos;
		this.Sparks = sparks;
		this.EndReason = endReason;
		this.AllObjectives = allObjectives;
		this.RevealedObjectives = revealedObjectives;
		this.CompletedObjectives = completedObjectives;
		CalculateXPEarned();
	}

	public Args PlayLevelArgs { get; private set; }

	public ObscuredLong Score { get; private set; }
	public ObscuredLong Kudos { get; private set; }
	public ObscuredInt Sparks { get; private set; }

	public IList<LevelObjectiveInstance> AllObjectives { get; private set; }
	public IList<LevelObjectiveInstance> CompletedObjectives { get; private set; }
	public IList<LevelObjectiveInstance> RevealedObjectives { get; private set; }

	/// <summary>
	/// The comparison is strict, so equalling the previous high score does not count as a new one.
	/// </summary>
	public bool HasNewHighScore { get { return (long)Score > PlayLevelArgs.PreviousHighScore; } }

	public enum eEndReason
	{
		TimerExpired,
		UserExit
	}

	public eEndReason EndReason;

	public ObscuredInt XPEarned { get; private set; }

	private void CalculateXPEarned()
	{
		var completedObjectives = CompletedObjectives;

		// base xp -- 1 xp per non-bonus objective
		XPEarned = completedObjectives.Count(o => !o.Definition.IsBonusObjective);
	}
}
