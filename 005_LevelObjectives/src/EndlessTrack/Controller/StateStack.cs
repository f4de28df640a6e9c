using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EndlessTrack.Controller
{
    /// <summary>
    /// Keeps currentState equal to the last list entry, or null when the list is empty. Only that
    /// top state's GameObject is left active.
    /// </summary>
    public class StateStack : MonoBehaviour {

        TrackControllerState currentState;

        [SerializeField] private List<TrackControllerState> m_StateStack = new List<TrackControllerState>();

        public int Count
        {
            get { return m_StateStack.Count; }
        }

        public TrackControllerState Peek()
        {
            return currentState;
        }

        public void ClearStates()
        {
            // Pops from the top down. Each state below briefly regains focus before it is popped
            // in turn.
            while (m_StateStack.Count > 0)
            {
                PopState();
            }
        }

        public bool Contains(TrackControllerState state)
        {
            return m_StateStack.Contains(state);
        }

        public void PushState(TrackControllerState state)
        {
            // A state already in the stack is logged and ignored, so focus and activation stay
            // unchanged.
            if (m_StateStack.Contains(state)) {
                Debug.LogError("Duplicated State" + state, state.gameObject);
                return;
            }
            // The old top is captured before currentState is overwritten, so it can still be
            // deactivated below.
            var prev = currentState;
            m_StateStack.Add(state);
            currentState = state;

            // Deactivate the previous state
            if (prev != null)
            {
                prev.gameObject.SetActive(false);
                prev.OnLostFocus();
            }
            
            // Activate the new state
            currentState.gameObject.SetActive(true);
            currentState.OnPush();
            currentState.OnGainFocus();
        }


        public void PopState()
        {
            var state = currentState;

            if (m_StateStack.Count > 0)
            {
                // pop the top of our state stack
                m_StateStack.RemoveAt(m_StateStack.Count - 1);

                // if we still have a valid state
                if (m_StateStack.Count > 0)
                {
                    // set the top of our state stack to active
                    currentState = m_StateStack[m_StateStack.Count - 1];
                }
                else
                {
                    currentState = null;
                }
            }
            else
            {
                // reset our current state to nothing
                currentState = null;
            }

            // Callbacks run on the removed state before its GameObject is destroyed, while it can
            // still reach its data and controller.
            state.OnLostFocus();
            state.OnPop();

            // Destroy our state
            Destroy(state.gameObject);

            //bring back previous state if we have one
            if (currentState != null)
            {
                // The state underneath was deactivated when it was covered, so it is reactivated
                // before regaining focus.
                currentState.gameObject.SetActive(true);
                currentState.OnGainFocus();
            }
        }

        // Update our state on the top of the stack
        public void UpdateStates()
        {
            if (m_StateStack.Count > 0)
            {
                // Update our topmost state
                Peek().UpdateState();

                // Update states below the topmost one
                for (var i = m_StateStack.Count - 1; --i >= 0;)
                {
                    // The pre-decrement skips the top entry. With Count 3, indices 1 and then 0
                    // get the background update.
                    m_StateStack[i].UpdateStateBackground();
                }
            }
        }
    }

}
