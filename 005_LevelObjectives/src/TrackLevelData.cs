/*
 * Per-level configuration asset that holds meta data, localised text, objective sets, pickup
 * limits, lane item prefab paths and timer settings. RunValidation throws ValidationException for
 * a tutorial level without a positive length and for any level without objective sets.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "TrackLevel/TrackLevelData")]
public class TrackLevelData : ScriptableObject, ValidationUtility.IValidatable
{
    [Tooltip("Used for Metrics to change how the competition is reported. And also allows you to set the competition time below.")]
    [SerializeField]
    [Header("~ Meta Data ~")]
    public bool IsTutorialLevel;
    [SerializeField]
    [Tooltip("If IsTutorialLevel is true, Qualification won't have a time limit, but you can set the Competition time limit here.")]
    public int TutorialLengthHours;
    [Header("~ Presentation ~")]
    [FormerlySerializedAs("LevelName")]
    [UILocalisation(null)]
    public string LocalisedName;
    [UILocalisation(null)]
    public string LocalisedDescription;
    [UILocalisation(null)]
    public string[] LocalisedHints;
    [Header("~ Objectives & Rewards ~")]
    public LevelObjectives.LevelObjectiveSetData[] ObjectiveSets;
    [CardStore]
    public int QualifierCardPackOverride;
    [SerializeField]
    [Tooltip("End level when objectives complete? Useful for tutorials")]
    public bool EndLevelOnObjectivesComplete;
    [Tooltip("Limit the number of sparks that can appear in a level. Many positions may be provided, but only a set number will be allowed")]
    public PickupLimitData[] PickupLimits;
    [Header("~ Endless Track System Setup~")]
    public ResourceMan.Context ThemeContext;
    /// <summary>
    /// TrackLevelState.FastForwardToEndOfLevel enqueues each entry in order to build the level's
    /// whole track at once.
    /// </summary>
    [ResourceMan.ResManAsset(null, ".laneitem.prefab", null, new string[] { }, new string[] { })]
    public string[] LaneItems;
    [Header("~ Level ~")]
    [SerializeField]
    [Tooltip("Is the level timer enabled?")]
    public bool IsTimedLevel = true;
    [Tooltip("Level Timer start time")]
    [SerializeField]
    public int LevelTimeSeconds = 120;
    [FormerlySerializedAs("EnableTrackTutorialTriggers")]
    [Tooltip("Enable contextual tutorial popups embedded in the track objects (rather than the Triggers in the templates). This is useful for the early levels.")]
    public bool EnableContextualTutorialTriggers = true;

    /// <summary>
    /// The checks run in order, so a tutorial with no length is reported even when its objectives
    /// are also missing.
    /// </summary>
    public void RunValidation()
    {
        if (this.IsTutorialLevel && this.TutorialLengthHours <= 0)
            throw new ValidationException("Tutorial levels must have a defined length", this, null);
        if (this.ObjectiveSets == null || this.ObjectiveSets.Length == 0)
            throw new ValidationException("Level must have objectives", this, null);
    }
}
