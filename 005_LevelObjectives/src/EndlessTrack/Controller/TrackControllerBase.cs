/*
 * Gives the controller its own state stack on a newly created game object, then advances that
 * stack once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndlessTrack.Controller
{
    public class TrackControllerBase : MonoBehaviour
    {
        protected StateStack m_StateStack;
        public StateStack StateStack
        {
            get { return m_StateStack; }
        }

        /// <summary>
        /// Subclasses overriding this must call it first, or StateStack stays null and Update
        /// throws.
        /// </summary>
        protected virtual void Awake()
        {
            m_StateStack = new GameObject("State Stack").AddComponent<StateStack>();
            Generic.ObjectAttach(m_StateStack.transform, transform);
        }

        protected virtual void Update()
        {
            m_StateStack.UpdateStates();
        }
    }
}
