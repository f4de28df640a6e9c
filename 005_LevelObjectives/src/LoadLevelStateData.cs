/*
 * Asset with the load state's settings: a debug switch that stops loading from ever completing,
 * and the processing budget given to its timer.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LoadLevelStateData.asset", menuName = "Endless/Track Controller States/LoadLevelStateData")]
public class LoadLevelStateData : EndlessTrack.Controller.TrackControllerStateData
{
	[Tooltip("Useful for testing that the UI handles long loads. If enabled, the load task will not complete.")]
	public bool DebugNeverFinishLoading;

	/// <summary>
	/// Used as the YieldTimer budget in LoadLevelState.Process.
	/// </summary>
	public float YieldMaxProcessTime = 0.5f;
}
