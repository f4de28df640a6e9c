/*
 * Data asset giving BailState its wait in seconds, 2 by default.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    [CreateAssetMenu( fileName = "BailStateData.asset", menuName = "GameStates/BailStateData" )]
    public class BailStateData : GameStateDataBase
    {
        public float BailTime = 2F;
    }
}
