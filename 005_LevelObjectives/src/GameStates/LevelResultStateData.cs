/*
 * Data asset LevelResultState is created with; it adds no settings.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    [CreateAssetMenu( fileName = "LevelResultStateData.asset", menuName = "GameStates/LevelResultStateData" )]
    public class LevelResultStateData : GameStateDataBase
    {
    }
}
