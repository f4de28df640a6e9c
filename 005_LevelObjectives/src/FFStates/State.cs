/*
 * Abstract base for states kept on a StateStack. Subclasses implement push, pop, focus and update
 * hooks. CreateState is how instances come to exist: it builds a GameObject, attaches the state
 * and wires in the stack and optional data. PopState removes this state together with every state
 * pushed after it.
 */
using UnityEngine;

namespace FFStates
{
	public abstract class State : MonoBehaviour
	{
		[SerializeField]
		private StateData m_Data;

		private StateStack m_StateStack;

		public abstract void OnPush ();
		public abstract void OnPop ();
		public abstract void OnGainFocus ( bool isTop );
		public abstract void OnLostFocus ( bool isBottom );
		public abstract void UpdateState ( bool isTop );

		protected StateStack StateStack
		{
			get { return m_StateStack; }
		}

		private void SetStateStack ( StateStack newStateStack ) { m_StateStack = newStateStack; }

		protected StateData Data
		{
			get { return m_Data; }
		}

		/// <summary>
		/// Creates a new GameObject named after T, adds T and parents it under the stack's
		/// StateParentTransform. It assigns stateData, which may be null.
		/// </summary>
		protected static T CreateState<T>( StateStack stateStack, StateData stateData = null )
			where T : State
		{
			T instance = new GameObject ( typeof(T).Name ).AddComponent ( typeof(T) ) as T;
			instance.name = typeof(T).Name;
			instance.SetStateStack ( stateStack );
			instance.transform.parent = stateStack.StateParentTransform;
			instance.m_Data = stateData;
			return instance;
		}

		public void PopState()
		{
			if ( StateStack.Contains ( this ) )
			{
				// With a stack of A, B, C (C on top), calling PopState on B pops C and then B,
				// leaving A.
				while ( StateStack.Peek() != this )
				{
					StateStack.PopState();
				}
				StateStack.PopState();
			}
			else
			{
				// Throws when this state is not in its stack; the message includes the stack's
				// formatted contents.
				throw new System.Exception ( $"The state having name \"{ name }\" is not found in the state stack. Please check to make sure there is not some other code that is popping the state stacks asynchronously.\n{ StateStack.GetFormattedStateStackContents() }" );
			}
		}
	}
}
