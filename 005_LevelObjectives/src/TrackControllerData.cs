using UnityEngine;
using ResourceMan;
using EndlessTrack.Controller;

[CreateAssetMenu(fileName = "TrackControllerData.asset", menuName = "Endless/Create TrackControllerData")]
public class TrackControllerData : TrackControllerDataBase{

	[Tooltip("Spend extra time validating assets. Any track assets implementing ValidationUtility.IValidatable will be tested and errors logged.")]
	[Header("Debug")]
	public bool ValidateAssetsInEditor = false;

	[Header("General")]
	public TrackBuilderData BuilderData;

	public ResourceMan.Context TrackPoolThemeContext;

	[Header("States")]
	public TrackLevelStateData TrackLevelStateData;
	public InitControllerStateData InitControllerStateData;
	public LoadLevelStateData LoadLevelStateData;
	public DecorationLevel DefaultDecorationLevel = DecorationLevel.Beautiful;

	/// <summary>
	/// MaxTrackLength goes to the level state and is passed for both length arguments when layer
	/// matrices load.
	/// </summary>
	[Header("Track Settings")]
	public float MaxTrackLength = 1000;

	/// <summary>
	/// By default, objects are placed 1000 units up and 1000 units back from the origin.
	/// </summary>
	[Tooltip("All created track objects are presented to camera to force an awake and start, and prevent judder from future allocation and texture loading")]
	public Vector3 AssetPresentationPosition = new Vector3(0,1000,-1000);

	/// <summary>
	/// Passed with the max track length when layer matrices load.
	/// </summary>
	[Header("Pool calculation")]
	
	public float AssetRequirementOversampling = 2;

	/// <summary>
	/// Both multipliers feed the asset pool update during level load.
	/// </summary>
	[Header("Pool Multipliers")]
	[Tooltip("Values that tweak the calculated asset requirements of the track layers.\n These should be as low as you can go without getting errors about exhausting the pools")]
	public float AssetPoolMultiplier = 1f;
	public float ObjectPoolMultiplier = 1f;
}
