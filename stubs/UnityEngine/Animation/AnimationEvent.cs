// Stand-in for the engine's AnimationEvent: a named message a clip sends at a time.
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class AnimationEvent
    {
        [SerializeField] float m_Time;
        [SerializeField] string m_FunctionName = "";
        [SerializeField] string m_StringParameter = "";
        [SerializeField] Object m_ObjectReferenceParameter;
        [SerializeField] float m_FloatParameter;
        [SerializeField] int m_IntParameter;
        [SerializeField] SendMessageOptions m_MessageOptions;

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public string functionName
        {
            get { return m_FunctionName; }
            set { m_FunctionName = value; }
        }

        public string stringParameter
        {
            get { return m_StringParameter; }
            set { m_StringParameter = value; }
        }

        public Object objectReferenceParameter
        {
            get { return m_ObjectReferenceParameter; }
            set { m_ObjectReferenceParameter = value; }
        }

        public float floatParameter
        {
            get { return m_FloatParameter; }
            set { m_FloatParameter = value; }
        }

        public int intParameter
        {
            get { return m_IntParameter; }
            set { m_IntParameter = value; }
        }

        public SendMessageOptions messageOptions
        {
            get { return m_MessageOptions; }
            set { m_MessageOptions = value; }
        }
    }
}
