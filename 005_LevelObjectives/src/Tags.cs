/*
 * Collects the tag strings used by triggers, obstacles and zones so code can compare against
 * shared constants, and adds two checks that classify a component as grindable or a slope by its
 * tag. The constants are plain literals, while the two checks pass their tags through jf.axu.
 */
using UnityEngine;
public static class Tags
{
	public const string TriggerRunningMode = "Trigger_RunningMode";
	public const string TriggerJumpDetection = "Trigger_JumpDetection";
	public const string TriggerTutorial = "Trigger_Tutorial";
	public const string TriggerEffectsManager = "Trigger_EffectsManager";
	public const string TriggerThemeChange = "Trigger_ThemeChange";
	public const string TriggerActionJump = "Trigger_Action_Jump";
	public const string TriggerActionBail = "Trigger_Action_Bail";
	public const string TriggerActionTimeUp = "Trigger_Action_TimeUp";
	public const string TriggerActionEndCombo = "Trigger_Action_EndCombo";
	public const string TriggerStripPowerups = "Trigger_StripPowerups";
	public const string TriggerMetric = "Trigger_Metric";
	public const string TriggerWallRide = "Trigger_WallRide";
	public const string TriggerAirTricks = "Trigger_AirTricks";
	public const string TriggerTrickMode = "Trigger_TrickMode";
	public const string TriggerQuarterPipeRight = "Trigger_QuarterPipeRight";
	public const string TriggerQuarterPipeLeft = "Trigger_QuarterPipeLeft";
	public const string TriggerJumpCancelation = "Trigger_JumpCancelation";
	public const string TriggerNoManual = "Trigger_NoManual";
	public const string ObstacleKill = "ObstacleKill";
	public const string ObstacleIndestructable = "ObstacleIndestructable";
	public const string ObstacleIndestructableRideable = "ObstacleIndestructableRideable";
	public const string ObstacleIndestructableNoBounce = "ObstacleIndestructableNoBounce";
	public const string Obstacle = "Obstacle";
	public const string ObstacleGrind = "ObstacleGrind";
	public const string ObstacleGrindRail = "ObstacleGrindRail";
	public const string ObstacleIndestructableRidableSlope = "ObstacleIndestructableRidableSlope";
	public const string ObstacleSlopeGrind = "ObstacleSlopeGrind";
	public const string ZoneCharacterTint = "ZoneCharacterTint";
	public const string ZoneLevelArea = "ZoneLevelArea";
	/// <summary>
	/// True when either of two tags matches; the second tag is the same one HasTagSlope checks, so
	/// an object carrying it counts as both grind and slope.
	/// </summary>
	public static bool HasTagGrind(Component a) {
		return a.CompareTag(jf.axu(375661723)) || a.CompareTag(jf.axu(375661667));
	}

	/// <summary>
	/// Pairs its own tag with that shared one, so a grind check and a slope check can both succeed
	/// for the same component.
	/// </summary>
	public static bool HasTagSlope(Component a) {
		return a.CompareTag(jf.axu(375682755)) || a.CompareTag(jf.axu(375661667));
	}
}
