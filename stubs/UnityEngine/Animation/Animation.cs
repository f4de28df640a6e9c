// Stand-in for the engine's legacy Animation: clip states whose time, weights, fades and queue run each frame and whose clips send their events; no pose is applied.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> s_Live = new List<Animation>();

        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
        [SerializeField] List<string> m_AnimationNames = new List<string>();
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_PlayAutomatically = true;
        [SerializeField] bool m_AnimatePhysics;
        [SerializeField] AnimationCullingType m_CullingType;

        [NonSerialized] List<AnimationState> m_States;
        [NonSerialized] List<Queued> m_Queue = new List<Queued>();
        [NonSerialized] bool m_WasActive;

        class Queued
        {
            public AnimationState state;
            public PlayMode mode;
            public float fadeLength;
        }

        static Animation()
        {
            Engine.PostUpdate += Tick;
            Engine.OnReset += () => s_Live.Clear();
        }

        public Animation()
        {
            s_Live.Add(this);
        }

        /// <summary>The default clip, played by Play() and on start when playAutomatically is set.</summary>
        public AnimationClip clip
        {
            get { return m_Animation; }
            set
            {
                m_Animation = value;
                if (m_States != null && value != null && Find(value.name) == null)
                {
                    m_States.Add(new AnimationState(this, value, value.name));
                }
            }
        }

        public bool playAutomatically
        {
            get { return m_PlayAutomatically; }
            set { m_PlayAutomatically = value; }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        /// <summary>
        /// Stored only in this stub; Unity uses it to skip animating objects that are off screen.
        /// </summary>
        public AnimationCullingType cullingType
        {
            get { return m_CullingType; }
            set { m_CullingType = value; }
        }

        /// <summary>
        /// Stored only here; in Unity it makes the animation run in the physics loop.
        /// </summary>
        public bool animatePhysics
        {
            get { return m_AnimatePhysics; }
            set { m_AnimatePhysics = value; }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                foreach (AnimationState s in States)
                {
                    if (s.m_Enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                Sync();
                return Find(name);
            }
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            return m_Animation != null && Play(m_Animation.name, mode);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>Stops the other states (of the layer, or all) and plays this one at full weight; a state
        /// already playing is not rewound.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = StateToPlay(animation);
            if (target == null)
            {
                return false;
            }
            foreach (AnimationState s in States)
            {
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
                {
                    s.Stop();
                }
            }
            target.m_Enabled = true;
            target.weight = 1f;
            return true;
        }

        public void CrossFade(string animation)
        {
            CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        /// <summary>Fades this state in and the others (of the layer, or all) out over fadeLength; those stop at zero weight.</summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState target = StateToPlay(animation);
            if (target == null)
            {
                return;
            }
            if (fadeLength <= 0f)
            {
                Play(animation, mode);
                return;
            }
            foreach (AnimationState s in States)
            {
                if (s != target && s.m_Enabled && (mode == PlayMode.StopAll || s.layer == target.layer))
                {
                    s.FadeTo(0f, fadeLength, true);
                }
            }
            if (!target.m_Enabled)
            {
                target.m_Enabled = true;
                target.m_Weight = 0f;
            }
            target.FadeTo(1f, fadeLength, false);
        }

        public void Blend(string animation)
        {
            Blend(animation, 1f, 0.3f);
        }

        public void Blend(string animation, float targetWeight)
        {
            Blend(animation, targetWeight, 0.3f);
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState target = StateToPlay(animation);
            if (target == null)
            {
                return;
            }
            if (!target.m_Enabled)
            {
                target.m_Enabled = true;
                target.m_Weight = 0f;
            }
            target.FadeTo(targetWeight, fadeLength, false);
        }

        public AnimationState PlayQueued(string animation)
        {
            return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            return PlayQueued(animation, queue, PlayMode.StopSameLayer);
        }

        /// <summary>Plays the state from its start once the others (of the layer, or all) have stopped.</summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            return Enqueue(animation, 0f, queue, mode);
        }

        public AnimationState CrossFadeQueued(string animation)
        {
            return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength)
        {
            return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer);
        }

        /// <summary>Cross-fades into the state from its start, fadeLength before the others (of the layer, or all) end.</summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            return Enqueue(animation, fadeLength, queue, mode);
        }

        AnimationState Enqueue(string animation, float fadeLength, QueueMode queue, PlayMode mode)
        {
            AnimationState target = StateToPlay(animation);
            if (target == null)
            {
                return null;
            }
            Queued q = new Queued();
            q.state = target;
            q.mode = mode;
            q.fadeLength = fadeLength;
            if (queue == QueueMode.PlayNow)
            {
                Start(q);
            }
            else
            {
                m_Queue.Add(q);
            }
            return target;
        }

        public void Stop()
        {
            Sync();
            foreach (AnimationState s in States)
            {
                s.Stop();
            }
            m_Queue.Clear();
        }

        public void Stop(string name)
        {
            Sync();
            AnimationState s = Find(name);
            if (s != null)
            {
                s.Stop();
                m_Queue.RemoveAll(q => q.state == s);
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States)
            {
                s.m_Time = 0f;
            }
        }

        public void Rewind(string name)
        {
            AnimationState s = Find(name);
            if (s != null)
            {
                s.m_Time = 0f;
            }
        }

        /// <summary>
        /// Empty in this stub; Unity samples the playing states and applies their pose at once.
        /// </summary>
        public void Sample()
        {
        }

        public bool IsPlaying(string name)
        {
            Sync();
            AnimationState s = Find(name);
            return s != null && s.m_Enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: clip is null");
                return;
            }
            int i = m_AnimationNames.IndexOf(newName);
            if (i >= 0)
            {
                m_Animations[i] = clip;
            }
            else
            {
                m_Animations.Add(clip);
                m_AnimationNames.Add(newName);
            }
            if (m_States != null)
            {
                AnimationState s = Find(newName);
                if (s != null)
                {
                    s.m_Clip = clip;
                }
                else
                {
                    m_States.Add(new AnimationState(this, clip, newName));
                }
            }
        }

        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
        {
            AddClip(clip, newName, firstFrame, lastFrame, false);
        }

        /// <summary>Adds the frame range of the clip as a clip of its own, with the events that fall in it.</summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: clip is null");
                return;
            }
            float rate = clip.frameRate > 0f ? clip.frameRate : 60f;
            float start = firstFrame / rate;
            // addLoopFrame only lengthens the part by one frame here; Unity also adds a last frame
            // that matches the first.
            float end = (lastFrame + (addLoopFrame ? 1 : 0)) / rate;
            AnimationClip part = new AnimationClip();
            part.name = newName;
            part.frameRate = clip.frameRate;
            part.wrapMode = clip.wrapMode;
            part.legacy = clip.legacy;
            // The part gets only a flat curve spanning its length; Unity copies the source clip's
            // curves in that frame range.
            part.SetCurve("", typeof(Transform), "", AnimationCurve.Linear(0f, 0f, Mathf.Max(0f, end - start), 0f));
            foreach (AnimationEvent e in clip.events)
            {
                if (e.time >= start && e.time <= end)
                {
                    AnimationEvent copy = new AnimationEvent();
                    copy.time = e.time - start;
                    copy.functionName = e.functionName;
                    copy.stringParameter = e.stringParameter;
                    copy.floatParameter = e.floatParameter;
                    copy.intParameter = e.intParameter;
                    copy.objectReferenceParameter = e.objectReferenceParameter;
                    copy.messageOptions = e.messageOptions;
                    part.AddEvent(copy);
                }
            }
            AddClip(part, newName);
        }

        public void RemoveClip(AnimationClip clip)
        {
            for (int i = m_Animations.Count - 1; i >= 0; i--)
            {
                if (m_Animations[i] == clip)
                {
                    RemoveClip(m_AnimationNames[i]);
                }
            }
        }

        public void RemoveClip(string clipName)
        {
            int i = m_AnimationNames.IndexOf(clipName);
            if (i >= 0)
            {
                m_Animations.RemoveAt(i);
                m_AnimationNames.RemoveAt(i);
            }
            AnimationState s = Find(clipName);
            if (s != null)
            {
                States.Remove(s);
                m_Queue.RemoveAll(q => q.state == s);
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = Find(name);
            return s != null ? s.clip : null;
        }

        public int GetClipCount()
        {
            return States.Count;
        }

        public IEnumerator GetEnumerator()
        {
            return States.ToArray().GetEnumerator();
        }

        List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    for (int i = 0; i < m_Animations.Count && i < m_AnimationNames.Count; i++)
                    {
                        if (m_Animations[i] != null)
                        {
                            m_States.Add(new AnimationState(this, m_Animations[i], m_AnimationNames[i]));
                        }
                    }
                    if (m_Animation != null && Find(m_Animation.name) == null)
                    {
                        m_States.Add(new AnimationState(this, m_Animation, m_Animation.name));
                    }
                }
                return m_States;
            }
        }

        AnimationState Find(string name)
        {
            foreach (AnimationState s in States)
            {
                if (s.name == name)
                {
                    return s;
                }
            }
            return null;
        }

        AnimationState StateToPlay(string name)
        {
            Sync();
            AnimationState s = Find(name);
            if (s == null)
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + name + "' or call this function only for existing animations.");
            }
            return s;
        }

        // Plays the default clip when the component becomes active, as the engine does on enable.
        void Sync()
        {
            if (m_GameObject == null || m_GameObject.m_IsPrefab)
            {
                return;
            }
            bool active = isActiveAndEnabled;
            if (active == m_WasActive)
            {
                return;
            }
            m_WasActive = active;
            if (active && m_PlayAutomatically && m_Animation != null)
            {
                Play();
            }
        }

        static void Tick()
        {
            foreach (Animation a in s_Live.ToArray())
            {
                if (a.m_Destroyed)
                {
                    s_Live.Remove(a);
                    continue;
                }
                a.Sync();
                if (a.m_WasActive)
                {
                    a.Advance(Time.deltaTime);
                }
            }
        }

        void Advance(float dt)
        {
            foreach (AnimationState s in States.ToArray())
            {
                s.Advance(dt);
            }
            while (m_Queue.Count > 0 && !Blocked(m_Queue[0]))
            {
                Queued q = m_Queue[0];
                m_Queue.RemoveAt(0);
                Start(q);
            }
        }

        bool Blocked(Queued q)
        {
            foreach (AnimationState s in States)
            {
                if (s.m_Enabled && (q.mode == PlayMode.StopAll || s.layer == q.state.layer) && s.remaining > q.fadeLength)
                {
                    return true;
                }
            }
            return false;
        }

        void Start(Queued q)
        {
            if (!States.Contains(q.state))
            {
                return;
            }
            q.state.m_Enabled = false;
            q.state.m_Time = 0f;
            if (q.fadeLength > 0f)
            {
                CrossFade(q.state.name, q.fadeLength, q.mode);
            }
            else
            {
                Play(q.state.name, q.mode);
            }
        }
    }
}
