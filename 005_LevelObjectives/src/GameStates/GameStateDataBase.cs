/*
 * Shared base for the game states' data assets; adds nothing.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    public abstract class GameStateDataBase : StateData
    {
    }
}
