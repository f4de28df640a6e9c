using UnityEngine;

/// <summary>
/// Data asset for the run successful state.
/// </summary>
[CreateAssetMenu( fileName = "RunSuccessfulStateData.asset", menuName = "GameStates/RunSuccessfulStateData" )]
public class RunSuccessfulStateData : GameStates.GameStateDataBase
{
    /// <summary>
    /// Seconds to wait after the celebration animation ends before RunSuccessfulState ends.
    /// </summary>
    public float CelebrationWaitSeconds = 1F;

    /// <summary>
    /// Played when every objective is complete and the competition is won.
    /// </summary>
    public CuedAnimations TutorialCuedAnimations = new CuedAnimations();
}
