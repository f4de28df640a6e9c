// Stand-in for the engine's AnimationClip: a length, frame rate, wrap mode and events; no curves are sampled.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length;
        [SerializeField] float m_FrameRate = 60f;
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_Legacy;
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];

        public float length
        {
            get { return m_Length; }
        }

        public float frameRate
        {
            get { return m_FrameRate; }
            set { m_FrameRate = value; }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public bool legacy
        {
            get { return m_Legacy; }
            set { m_Legacy = value; }
        }

        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])m_Events.Clone(); }
            set
            {
                List<AnimationEvent> list = new List<AnimationEvent>(value ?? new AnimationEvent[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                m_Events = list.ToArray();
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            List<AnimationEvent> list = new List<AnimationEvent>(m_Events);
            list.Add(evt);
            events = list.ToArray();
        }

        /// <summary>Records a curve only as far as the clip's length: the clip lasts until the curve's last key.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            // Path, type and property are ignored here; Unity binds the curve to that property and
            // samples it.
            if (curve != null && curve.length > 0)
            {
                m_Length = Mathf.Max(m_Length, curve[curve.length - 1].time);
            }
        }

        public void ClearCurves()
        {
            m_Length = 0f;
        }

        /// <summary>
        /// Empty in this stub; Unity poses the GameObject as the clip is at that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }

        internal bool isLooping
        {
            get { return m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong; }
        }

        /// <summary>Sends the events passed when the clip's time moves from one time to another; repeat for looping playback.</summary>
        internal void SendEvents(GameObject go, float from, float to, bool repeat)
        {
            if (m_Events.Length == 0 || from == to || go == null)
            {
                return;
            }
            AnimationEvent[] evs = m_Events;
            if (to < from)
            {
                for (int i = evs.Length - 1; i >= 0; i--)
                {
                    if (evs[i].time > to && evs[i].time <= from)
                    {
                        Send(go, evs[i]);
                    }
                }
                return;
            }
            float len = m_Length;
            if (!repeat || len <= 0f)
            {
                SendRange(go, from, to, len);
                return;
            }
            // Cycle by cycle, so each loop sends the clip's events again.
            int cycle = Mathf.FloorToInt(from / len);
            for (int guard = 0; guard < 1000; guard++, cycle++)
            {
                float start = cycle * len;
                SendRange(go, Mathf.Max(0f, from - start), to - start, len);
                if (to - start <= len)
                {
                    break;
                }
            }
        }

        // Events in [from, to); an event at or past the end goes when the time reaches the end.
        void SendRange(GameObject go, float from, float to, float len)
        {
            foreach (AnimationEvent e in m_Events)
            {
                bool atEnd = e.time >= len;
                if ((!atEnd && e.time >= from && e.time < to) || (atEnd && from < len && to >= len))
                {
                    Send(go, e);
                }
            }
        }

        static void Send(GameObject go, AnimationEvent e)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = Engine.FindMethod(b.GetType(), e.functionName, 1);
                if (m == null && Engine.FindMethod(b.GetType(), e.functionName, 0) == null)
                {
                    continue;
                }
                received = true;
                Engine.CallMessage(b, e.functionName, m != null ? Argument(e, m.GetParameters()[0].ParameterType) : null);
            }
            if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("'" + go.name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
            }
        }

        static object Argument(AnimationEvent e, Type type)
        {
            if (type == typeof(AnimationEvent))
            {
                return e;
            }
            if (type == typeof(float))
            {
                return e.floatParameter;
            }
            if (type == typeof(int))
            {
                return e.intParameter;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, e.intParameter);
            }
            if (type == typeof(string))
            {
                return e.stringParameter ?? "";
            }
            return e.objectReferenceParameter;
        }
    }
}
