// Stand-in for the engine's Coroutine: a handle on a running coroutine, run by the frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal int m_LastStepFrame = -1;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }
}
