/*
 * Runs a tutorial as an ordered chain of TutorialState steps found in this object's hierarchy.
 * Start walks the hierarchy depth-first and caches the steps in walk order, keyed by name paths.
 * Begin resets the position, activates the first step and polls at once. Update then moves past
 * each step whose IsComplete is true, deactivating one step's GameObject before activating the
 * next. When the index passes the last step, the completion handler runs and IsRunning turns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrivaRo;
using UnityEngine;
using Debug =UnityEngine.Debug;

namespace FFTutorial
{
    public class Tutorial : MonoBehaviour
    {
        public delegate void FoundTutorialState(string name, TutorialState state);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]	
        private bool m_Running;
        public bool IsRunning	{ get { return m_Running; } }
        private void SetRunning(bool running) { m_Running =running; }

        [SerializeField] [TextArea(3, 10)]
        private string         m_Notes;// don't remove: this is just for storing notes. 

        private IPlayerPrefsAdaptor m_Enablement;
        
        private int                 m_Index;
        private TutorialState       m_CurrentState;
        private Dictionary<string, TutorialState>   m_States;
        private TutorialState[]                     m_Steps;

        private Action<Tutorial> m_CompleteHandler;

        private void Awake()
        {
            // Starting at -1 lets the first NextState increment to step 0.
            m_Index         =-1;
            m_CurrentState  =null;
        }

        private void Start()
        {
            Initalize();
        }

        /// <summary>
        /// Walk each of the tutorial steps
        /// </summary>
        public void WalkTutorialStates(FoundTutorialState foundTutorialState)
        {
            WalkTutorialStates(string.Empty, transform, foundTutorialState);
        }

        /// <summary>
        /// The walk is pre-order: a node's own state is reported before its children, so step order
        /// follows hierarchy order. Paths join names with "-&gt;"; a root "Tut" with child "A"
        /// gives "-&gt;Tut", then "-&gt;Tut-&gt;A".
        /// </summary>
        private static void WalkTutorialStates(string path, Transform transform, FoundTutorialState foundTutorialState)
        {
            string newPath  =path + "->" + transform.name;

            var state   =transform.GetComponent<TutorialState>();
            if(state)
            {
                foundTutorialState(newPath, state);
            }
            
            int childCount  =transform.childCount;
            for(int i = 0; i < childCount; ++i)
            {
                var child	=transform.GetChild(i);
                WalkTutorialStates(newPath, child, foundTutorialState);
            }
        }

        private void Initalize()
        {
            var stateList   =new List<TutorialState>();
            var stateDict   =new Dictionary<string, TutorialState>();

            WalkTutorialStates((name, state) =>
            {
                // Two siblings with the same name produce the same path; the later one is logged
                // and kept out of both the dictionary and the step list, so it never runs.
                if(stateDict.ContainsKey(name))
                {
                    Debug.LogError("Error: Already contains tutorial step path: " + name +" prev: "+ stateDict[name].name +" curr: "+state.name, gameObject);
                    return;
                }
                stateDict.Add(name, state);

                stateList.Add(state);
            });

            m_States =stateDict;
            m_Steps  =stateList.ToArray();
        }

        public void Load(IPlayerPrefsAdaptor enablement)
        {
            m_Enablement	=enablement;
        }

        public void Begin(Action<Tutorial> completeHandler)
        {
            // Deactivates any step left active, so Begin can restart a tutorial that is already
            // part way through.
            EnsureCurrentStateIsDisabled();

            SetRunning(true);
            // Resetting the index is what makes a repeat call to Begin start again from the first
            // step.
            m_Index =-1;
            m_CompleteHandler   =completeHandler;
            NextState();
            // Polling straight away lets steps that are complete on enable, such as flag setters,
            // be passed in this call instead of on the next frame.
            Update();
        }

        private void EnsureCurrentStateIsDisabled()
        {
            if(m_CurrentState != null)
            {
                m_CurrentState.gameObject.SetActive(false);
                m_CurrentState =null;
            }
        }

        private bool NextState()
        {
            EnsureCurrentStateIsDisabled();

            m_Index++;
            // Once the index passes the end, m_CurrentState stays null after the disable above,
            // which ends the loop in Update.
            if(m_Index >= 0 && m_Index < m_Steps.Length)
            {
                m_CurrentState =m_Steps[m_Index];
                m_CurrentState.gameObject.SetActive(true);

                MoonBugHelper.Log(string.Format("Starting Tutorial Step {0} of {1}: {2}:{3} Frame: {4} Tutorial: {5}", m_Index, m_Steps.Length, m_CurrentState.GetType(), m_CurrentState.name, Time.frameCount, name), m_CurrentState.gameObject, false);
                
                return true;
            }
            else
            {
                MoonBugHelper.Log(string.Format("Completed Tutorial {0} Frame: {1}", name, Time.frameCount), gameObject, false);
                if(m_CompleteHandler != null)
                {
                    // The handler runs before SetRunning(false), so IsRunning still reads true
                    // inside it.
                    m_CompleteHandler(this);
                }
                SetRunning(false);
            }
            return false;
        }

        private void Update()
        {
            // Several steps can finish in one frame; the loop stops at the first step that is not
            // yet complete, or when m_CurrentState becomes null after the last step.
            while(m_CurrentState && m_CurrentState.IsComplete())
            {
                // advance to next state
                NextState();
            }
        }
    }
}
