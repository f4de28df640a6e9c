/*
 * Runs a track level load as a pushed controller state. Create stores the level data and
 * callbacks, and OnPush starts a coroutine. The coroutine steps TrackController.LoadLevel, passing
 * progress through and sharing a time budget. Once loading ends, the state pops itself and only
 * then calls the completion callback.
 */
using System;
using System.Collections;
using UnityEngine;
using EndlessTrack.Controller;

public class LoadLevelState : TrackControllerState
{
	private Action m_onComplete;
	private Action<float> m_onProgress;
	private TrackLevelData m_levelDesc;

    protected new LoadLevelStateData Data { get { return (LoadLevelStateData)base.Data; } }
    protected new TrackController TrackController { get { return (TrackController)base.TrackController; } }

	/// <summary>
	/// Create has to be used because OnPush relies on the fields set here.
	/// </summary>
	public static LoadLevelState Create(
		TrackController trackController,
		LoadLevelStateData stateData,
		TrackLevelData levelDesc,
		Action<float> onProgress,
		Action onComplete)
	{
		var lls = CreateState<LoadLevelState>(trackController, stateData);

		lls.m_onComplete = onComplete;
		lls.m_onProgress = onProgress;
		lls.m_levelDesc = levelDesc;

		return lls;
	}

	public override void OnPush()
	{
		base.OnPush();
		StartCoroutine(Process());
	}

	/// <summary>
	/// Passes the level's loading progress on to the caller.
	/// </summary>
	private void OnProgress(float progress)
	{
		if (m_onProgress != null)
		{
			m_onProgress(progress);
		}
	}

	private IEnumerator Process()
	{
		// The timer is given a per-step processing budget, which LoadLevel also receives.
		var timer = new YieldTimer(Data.YieldMaxProcessTime);

		var ite = TrackController.LoadLevel(m_levelDesc, OnProgress, timer);

		while (ite.MoveNext())
		{
			yield return ite.Current;
			// After each yield, the timer is told the coroutine has resumed, so time spent in the
			// paused frame is not counted.
			timer.ResumedFromYield();
		}

		// With the debug flag set, the coroutine waits here forever and the state is never popped.
		while (Data.DebugNeverFinishLoading)
		{
			yield return null;
		}

		PopState();

		if (m_onComplete != null)
		{
			m_onComplete();
		}
	}
}
