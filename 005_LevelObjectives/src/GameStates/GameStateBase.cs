/*
 * Base for game states, adding back-button and pause hooks; by default back goes to the top UI
 * screen.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    public abstract class GameStateBase : State
    {
        public virtual void OnBackButton()
        {
            if(UIScreenBase.TopScreen)
            {
                ((UIScreen)UIScreenBase.TopScreen).FireBackButton();
            }
        }

        public virtual void OnApplicationPaused(bool paused)
        {
        }
    }
}
