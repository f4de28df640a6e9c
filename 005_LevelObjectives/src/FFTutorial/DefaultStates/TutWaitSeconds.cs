/*
 * A tutorial step that finishes after m_WaitSeconds of scaled time. Enabling it starts a coroutine
 * whose handle is kept, the coroutine sets that handle to null once the wait ends, and IsComplete
 * reports true as soon as the handle is null.
 */
using UnityEngine;
using System.Collections;

namespace FFTutorial.DefaultStates
{
    public class TutWaitSeconds : TutorialState
    {
        [SerializeField] private float m_WaitSeconds;
        private Coroutine m_Coroutine;
        public override void OnEnable()
        {
            // StartCoroutine runs the body up to its first yield before returning, so m_Coroutine
            // is non-null by the time Tutorial polls IsComplete.
            m_Coroutine	=StartCoroutine(LocalCoroutine());
        }
        public override void OnDisable()
        {
        }
        protected override void Update()
        {
        }

        public override bool IsComplete()
        {
            return(m_Coroutine == null);
        }

        IEnumerator LocalCoroutine()
        {
            yield return new WaitForSeconds(m_WaitSeconds);

            m_Coroutine	=null;
        }

        public override string GetDefaultName()
        {
            return("|Wait|");
        }
    }
}
