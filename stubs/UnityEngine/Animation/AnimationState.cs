// Stand-in for the engine's AnimationState: one clip's playback state in an Animation (time, speed, weight, wrap).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal readonly Animation m_Animation;
        internal AnimationClip m_Clip;
        readonly string m_Name;
        internal bool m_Enabled;
        internal float m_Time;
        float m_Speed = 1f;
        internal float m_Weight;
        WrapMode m_WrapMode;
        int m_Layer;
        AnimationBlendMode m_BlendMode;
        float m_FadeTarget;
        float m_FadeSpeed;
        bool m_StopWhenFaded;
        readonly List<Transform> m_MixingTransforms = new List<Transform>();

        internal AnimationState(Animation animation, AnimationClip clip, string name)
        {
            m_Animation = animation;
            m_Clip = clip;
            m_Name = name;
            m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public string name
        {
            get { return m_Name; }
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }

        /// <summary>An enabled state plays: its time runs each frame.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (!value)
                {
                    m_FadeSpeed = 0f;
                }
            }
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? m_Time / length : 0f; }
            set { m_Time = value * length; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float normalizedSpeed
        {
            get { return length > 0f ? m_Speed / length : 0f; }
            set { m_Speed = value * length; }
        }

        public float length
        {
            get { return m_Clip != null ? m_Clip.length : 0f; }
        }

        public float weight
        {
            get { return m_Weight; }
            set
            {
                m_Weight = value;
                m_FadeSpeed = 0f;
            }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        /// <summary>
        /// Stored only here; Unity uses it to choose between blending and adding this state's pose.
        /// </summary>
        public AnimationBlendMode blendMode
        {
            get { return m_BlendMode; }
            set { m_BlendMode = value; }
        }

        public void AddMixingTransform(Transform mix)
        {
            AddMixingTransform(mix, true);
        }

        /// <summary>
        /// recursive is ignored in this stub, and the list only records the transforms because no
        /// pose is blended; Unity limits the state to them.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive)
        {
            if (mix != null && !m_MixingTransforms.Contains(mix))
            {
                m_MixingTransforms.Add(mix);
            }
        }

        public void RemoveMixingTransform(Transform mix)
        {
            m_MixingTransforms.Remove(mix);
        }

        // The state's wrap mode, else the Animation's; Default plays once.
        internal WrapMode effectiveWrapMode
        {
            get
            {
                WrapMode w = m_WrapMode != WrapMode.Default ? m_WrapMode : m_Animation.wrapMode;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        /// <summary>Seconds left before a clip that plays once ends; infinite for the others.</summary>
        internal float remaining
        {
            get
            {
                if (effectiveWrapMode != WrapMode.Once || m_Speed == 0f)
                {
                    return float.PositiveInfinity;
                }
                return (m_Speed > 0f ? length - m_Time : m_Time) / Mathf.Abs(m_Speed);
            }
        }

        internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
        {
            if (fadeLength <= 0f)
            {
                m_Weight = target;
                m_FadeSpeed = 0f;
                if (stopWhenFaded && target <= 0f)
                {
                    Stop();
                }
                return;
            }
            m_FadeTarget = target;
            m_FadeSpeed = 1f / fadeLength;
            m_StopWhenFaded = stopWhenFaded;
        }

        internal void Stop()
        {
            m_Enabled = false;
            m_Time = 0f;
            m_FadeSpeed = 0f;
        }

        // A clip that plays once is stopped and rewound the frame after it reached its end, so for one
        // frame it still plays with normalizedTime at or past 1.
        internal void Advance(float dt)
        {
            if (!m_Enabled)
            {
                return;
            }
            WrapMode wrap = effectiveWrapMode;
            if (wrap == WrapMode.Once && (m_Speed >= 0f ? m_Time >= length : m_Time <= 0f))
            {
                Stop();
                return;
            }
            if (m_FadeSpeed > 0f)
            {
                m_Weight = Mathf.MoveTowards(m_Weight, m_FadeTarget, m_FadeSpeed * dt);
                if (m_Weight == m_FadeTarget)
                {
                    m_FadeSpeed = 0f;
                    if (m_StopWhenFaded && m_Weight <= 0f)
                    {
                        Stop();
                        return;
                    }
                }
            }
            float from = m_Time;
            m_Time += dt * m_Speed;
            if (m_Clip != null)
            {
                m_Clip.SendEvents(m_Animation.gameObject, from, m_Time, wrap == WrapMode.Loop || wrap == WrapMode.PingPong);
            }
        }
    }
}
