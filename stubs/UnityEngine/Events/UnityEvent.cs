// Stand-in for the engine's UnityEvent: runs its inspector-set calls (target and method name) and the listeners added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        public class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
        }

        [SerializeField]
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized]
        List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddPersistentCall(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target != null)
                {
                    // Persistent calls here carry no argument; in Unity, one can carry a fixed
                    // value set in the inspector.
                    Engine.CallMessage(call.m_Target, call.m_MethodName, null);
                }
            }
            foreach (UnityAction listener in m_Listeners.ToArray())
            {
                listener();
            }
        }
    }
}
