using System;
using UnityEngine;

namespace EndlessTrack.Controller
{
    public abstract class TrackControllerState : MonoBehaviour
    {
        #region Data
        [SerializeField]
        private TrackControllerStateData m_Data;
        public TrackControllerStateData Data
        {
            get { return m_Data; }
        }
        #endregion Data

        TrackControllerBase trackController;
        protected TrackControllerBase TrackController 
        { 
            get { return trackController; } 
        }

        public virtual string StateName
        {
            get { return m_Data.name; }
        }


        /// <summary>
        /// Builds a new GameObject for the state and parents it under the stack. It does not push
        /// the state.
        /// </summary>
        protected static T CreateState<T>(TrackControllerBase trackController, TrackControllerStateData data) where T : TrackControllerState
        {
            // Data is required because the state's name is read from the data asset's name.
            if (data == null)
            {
                throw new Exception("Cannot pass null for data, a null instance is required");
            }

            T s = (T)new GameObject(typeof(T).Name).AddComponent(typeof(T));
            s.m_Data = data;
            // Must follow the m_Data assignment, since StateName reads it.
            s.name = s.StateName;
            s.trackController = trackController;
            s.transform.parent = trackController.StateStack.transform;
            return s;
        }

        public void PopState()
        {
            // Only the top state may pop itself. The message names both states, or "NULL" when the
            // stack is empty.
            if (trackController.StateStack.Peek() != this)
            {
                throw new Exception(string.Format("you are popping a state that isn't at the top of the state stack ({0}:{1})!",
                StateName,
                trackController.StateStack.Peek() != null ? trackController.StateStack.Peek().StateName : "NULL"));
            }
            trackController.StateStack.PopState();
        }

        public virtual void OnPush()
        {
        }

        public virtual void OnPop()
        {
        }

        /// <summary>
        /// Called when our state gets re-activated as the top state
        /// </summary>
        public virtual void OnGainFocus()
        {
        }

        /// <summary>
        /// Called when are state is pushed below the topmost state
        /// </summary>
        public virtual void OnLostFocus()
        {
        }

        /// <summary>
        /// Called once per frame
        /// </summary>
        public virtual void UpdateState()
        {
        }

        /// <summary>
        /// Called once per frame for states below the top,
        /// if you are implement a pop-up then you should override this in its background.
        /// </summary>
        public virtual void UpdateStateBackground()
        {
        }
    }
}
