/// <summary>
/// Names of the player's animations. Most are given to PlayerController.AnimationName, which adds
/// the current animation prefix.
/// </summary>
public static class PlayerAnimations
{
    public const string Cycle = "Cycle";
    public const string EndlessCrouch = "EndlessCrouch";
    public const string EndlessJumpAscend = "EndlessJumpAscend";
    public const string NoseBalance = "NoseBalance";
    public const string NoseCenter = "NoseCenter";
    public const string TailBalance = "TailBalance";
    public const string TailCenter = "TailCenter";
}
