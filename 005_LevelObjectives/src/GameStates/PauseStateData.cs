/*
 * Data asset PauseState is created with; it adds no settings.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    [CreateAssetMenu( fileName = "PauseStateData.asset", menuName = "GameStates/PauseStateData" )]
    public class PauseStateData : GameStateDataBase
    {
    }
}
