using System;
using UnityEngine;

namespace FFTutorial
{
    /// <summary>
    /// Base of every tutorial step. Subclasses must supply Unity's enable, disable and update
    /// hooks, and IsComplete, which Tutorial polls to decide when to move to the next step.
    /// </summary>
    public abstract class TutorialState : MonoBehaviour
    {
		[SerializeField] [TextArea(3, 10)]
		private string			m_Notes;// don't remove: this is just for storing notes.

        public abstract void OnEnable();
        public abstract void OnDisable();
        protected abstract void Update();

        public abstract bool IsComplete();
        public abstract string GetDefaultName();
    }

    public class TutorialStateNameExists : Exception
    {
        public TutorialStateNameExists(string name) : base(name)
        {
        }
    }
}
