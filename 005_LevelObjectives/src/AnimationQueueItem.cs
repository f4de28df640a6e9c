/// <summary>
/// This is the per-clip state used by AnimationQueue to sequence clips and lerp their weights.
/// </summary>
public class AnimationQueueItem
{
    /// <summary>
    /// The data needed to populate a new Animation State
    /// </summary>
    public AnimationManager.AnimationItem animItem;
    /// <summary>
    /// Is this animation a crossfade?  It is only ever an issue if we queue a non-looping animation on 
    /// a looping one.
    /// </summary>
    public bool crossfade;
    /// <summary>
    /// Time remaining visibility field for external checking of animation queue item states
    /// </summary>
    public float timeRemaining;
    public float timeBlending; //Used to keep track of the lerp weighing of the fade in/out

    public enum QueueItemState
    {
        Queued,
        FadingOut,
        FadingIn,
        Active
    }

    public QueueItemState state;
    /// <summary>
    /// The fade-out lerps down from this weight, so a clip that was still fading in does not snap
    /// up to 1 first.
    /// </summary>
    public float weightBeforeFadeOut;
    public float blendDuration;
}
