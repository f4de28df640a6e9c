using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug =UnityEngine.Debug;

namespace FFStates
{
	/// <summary>
	/// Stack of screen states where only the top (peek) state is active and focused; states below
	/// it are deactivated but still updated each frame.
	/// </summary>
	public class StateStack
	{
		public delegate void StatePushed(State state);
		public event StatePushed OnStateWasPushed;

		public delegate void StatePopped(State state);
		public event StatePopped OnStateWillBePopped;

		private State			m_PeekState;
		private List<State>		m_States		=new List<State>();
		/// <summary>
		/// The parent transform is stored but never used by this class.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]	private Transform		m_StateParent;
		public Transform StateParentTransform	{ get { return m_StateParent; } }

		public StateStack(Transform siblingStateParentTransform)
		{
			Init(siblingStateParentTransform);
		}

		private void Init(Transform siblingStateParentTransform)
		{
			m_StateParent	=siblingStateParentTransform;
		}

		public int Count
		{
			get { return(m_States.Count); }
		}

		public State Peek()
		{
			return(m_PeekState);
		}

		public void ClearStates()
		{
			while(m_States.Count > 0)
			{
				PopState();
			}
		}

		public bool Contains(State state)
		{
			return(m_States.Contains(state));
		}

		public bool Contains(System.Type type)
		{
			return(GetFirstState(type) != null);
		}

		public State GetFirstState(System.Type type)
		{
			// Searches from the top down, so the most recently pushed state of that exact type
			// wins; subclasses do not match.
			for(int i = m_States.Count;--i >= 0;)
			{
				if(m_States[i].GetType() == type)
				{
					return(m_States[i]);
				}
			}
			return(null);
		}

		/// <summary>
		/// Fills result with the parent and every state pushed above it. The list is always cleared
		/// first and stays empty if the parent is not on the stack.
		/// </summary>
		public void GetChildStates(State parentState, ref List<State> result)
		{
			result.Clear();
			int indexOfParent	=GetStateIndex(parentState);
			if(indexOfParent != -1)
			{
				for(int i = indexOfParent; i < m_States.Count; ++i)
				{
					result.Add(m_States[i]);
				}
			}
		}

		private int GetStateIndex(State state)
		{
			for(int i = m_States.Count;--i >= 0;)
			{
				if(m_States[i] == state)
				{
					return(i);
				}
			}
			return(-1);
		}

		public void PushState(State state)
		{
			// A duplicate push is logged and ignored, so the stack never holds the same state
			// twice.
			if(m_States.Contains(state))
			{
				Debug.LogError("Error: tried to push a state that is already on the stack: " + state+ "\n"+GetFormattedStateStackContents(), state.gameObject);
				return;
			}

			// remember who we were last
			State lastState =m_PeekState;

			// add to the stack, make sure we are peeking at the top state
			m_States.Add(state);
			// The peek is moved before the old top is told it lost focus, so callbacks already see
			// the new top from Peek().
			m_PeekState		=state;

			// if we used to know about a last state, disable it and lose focus
			if(lastState != null)
			{
				lastState.gameObject.SetActive(false);
				lastState.OnLostFocus(false);
			}

			// the cool guys are always on!
			m_PeekState.gameObject.SetActive(true);

			// Push and gain focus
			m_PeekState.OnPush();
			m_PeekState.OnGainFocus(true);

			// tell observer we just did stuff
			if(OnStateWasPushed != null)
			{
				OnStateWasPushed(m_PeekState);
			}
		}

		/// <summary>
		/// Destroys the popped state's GameObject, so callers must not keep or re-push a popped
		/// state.
		/// </summary>
		public void PopState()
		{
			if(m_PeekState == null)
			{
				Debug.LogError("There is no PeekState");
				return;
			}

			// remeber who we currently are
			State currentState =m_PeekState;

			// Update observer
			if(OnStateWillBePopped != null)
			{
				// Observers run before removal, while the state is still on the stack and still
				// the peek.
				OnStateWillBePopped(currentState);
			}

			// remove us and figure out who should be peeking
			if(m_States.Count > 0)
			{
				if(m_States[m_States.Count-1] != m_PeekState)
				{
					// Peek must always equal the last list entry; PushState and PopState are the
					// only writers.
					throw new System.Exception("The Top State Does not match the expected peek state....How did this happen??");
				}
				m_States.RemoveAt(m_States.Count-1);

				if(m_States.Count > 0)
				{
					m_PeekState =m_States[m_States.Count-1];
				}
				else
				{
					m_PeekState =null;
				}
			}
			else
			{
				m_PeekState =null;
			}

	        // Pop the state
			currentState.OnLostFocus(true);
			// Focus is lost before OnPop, the mirror of the push order OnPush then OnGainFocus.
			currentState.OnPop();
			Object.Destroy(currentState.gameObject);

			if(m_PeekState != null)
			{
				m_PeekState.gameObject.SetActive(true);
				m_PeekState.OnGainFocus(false);
			}
		}

		public void UpdateStates()
		{
			if(m_States.Count > 0)
			{
				// run peek state so it can get & consume any input it wants first.
				// then run non-peek states after
				Peek().UpdateState(true);

				// Starts at Count-2 to skip the peek, which was already updated, then walks down
				// to the bottom.
				for(int i = m_States.Count-1;--i >= 0;)
				{
					m_States[i].UpdateState(false);
				}
			}
		}

		public string GetFormattedStateStackContents()
		{
			System.Text.StringBuilder sb	=new System.Text.StringBuilder();
			sb.AppendFormat("State Length(Visual) : {0}\n", Count);
			for(int i = 0; i < m_States.Count; i++)
			{
				// Marks only the last entry, index Count-1, as the peek.
				sb.AppendFormat("State({0}): {1} {2}", i, m_States[i].name, (i >= m_States.Count-1) ? "(PEEK)\n" : "\n");
			}
			return sb.ToString();
		}
	}
}
