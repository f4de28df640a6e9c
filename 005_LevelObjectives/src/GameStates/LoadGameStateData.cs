/*
 * Data asset for LoadGameState; YieldTime, 0.5 by default, builds the load job's YieldTimer.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    [CreateAssetMenu( fileName = "LoadGameStateData.asset", menuName = "GameStates/LoadGameStateData" )]
    public class LoadGameStateData : GameStateDataBase
    {
        public float YieldTime = 0.5f;
    }
}
