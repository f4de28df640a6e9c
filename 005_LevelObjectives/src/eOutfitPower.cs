public enum eOutfitPower
{
    /// <summary>
    /// None is 0, the value an unset field of this type holds.
    /// </summary>
    None,
    MagnetTimer,
    DoubleJumpTimer,
    ScoreMultiplierTimer,
    WingSuitTimer,
    SkateboardTimer,
    PointsDistance,
    PointsDuckJump,
    ManualTimer,
    ScyllaTimer,
    SkateboardCooldownTimer
}
