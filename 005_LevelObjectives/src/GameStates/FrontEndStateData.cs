/*
 * Data asset FrontEndState is created with; it adds no settings.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    [CreateAssetMenu( fileName = "FrontEndStateData.asset", menuName = "GameStates/FrontEndStateData" )]
    public class FrontEndStateData : GameStateDataBase
    {
    }
}
