// Stand-in for the engine's Animator: parameters, the controller's states and transitions, state time, clip events and state behaviours, run each frame; no pose is applied.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly List<Animator> s_Live = new List<Animator>();
        static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();
        static uint[] s_Crc;

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] bool m_ApplyRootMotion;
        [SerializeField] AnimatorCullingMode m_CullingMode;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;

        [NonSerialized] float m_Speed = 1f;
        [NonSerialized] Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] HashSet<int> m_Triggers = new HashSet<int>();
        [NonSerialized] List<Layer> m_Layers = new List<Layer>();
        [NonSerialized] RuntimeAnimatorController m_Bound;
        [NonSerialized] Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> m_Behaviours = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
        [NonSerialized] bool m_WasActive;

        // A state being played: the controller's state if it has one, else a state known only by name.
        class Run
        {
            public RuntimeAnimatorController.State state;
            public int shortNameHash;
            public int fullPathHash;
            public AnimationClip clip;
            public float time;
            public float lastTime;

            public float length
            {
                get { return clip != null && clip.length > 0f ? clip.length : 1f; }
            }
        }

        class Layer
        {
            public Run current;
            public Run next;
            public float fadeTime;
            public float fadeDuration;
            public float weight;
            public Run pending;
            public float pendingFade;
        }

        static Animator()
        {
            Engine.PostUpdate += Tick;
            Engine.OnReset += () => s_Live.Clear();
        }

        public Animator()
        {
            s_Live.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        /// <summary>
        /// Stored only: no root motion is applied here, whereas Unity moves the Transform from the
        /// animation when this is set.
        /// </summary>
        public bool applyRootMotion
        {
            get { return m_ApplyRootMotion; }
            set { m_ApplyRootMotion = value; }
        }

        public AnimatorCullingMode cullingMode
        {
            get { return m_CullingMode; }
            set { m_CullingMode = value; }
        }

        public AnimatorUpdateMode updateMode
        {
            get { return m_UpdateMode; }
            set { m_UpdateMode = value; }
        }

        public bool isInitialized
        {
            get { return m_Controller != null && isActiveAndEnabled; }
        }

        public int layerCount
        {
            get
            {
                Bind();
                return m_Controller != null ? m_Layers.Count : 0;
            }
        }

        /// <summary>The engine's name hash (CRC-32 of the text).</summary>
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                uint[] table = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[i] = c;
                }
                s_Crc = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            lock (s_HashNames)
            {
                s_HashNames[hash] = name;
            }
            return hash;
        }

        // ---- parameters ----

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            m_Floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float v;
            // Any id is accepted, and one never set reads as 0 with no message; Unity warns when
            // the controller has no such parameter.
            return m_Floats.TryGetValue(id, out v) ? v : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            m_Ints[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int v;
            return m_Ints.TryGetValue(id, out v) ? v : 0;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            m_Bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool v;
            return m_Bools.TryGetValue(id, out v) && v;
        }

        /// <summary>Sets a trigger; it stays set until a transition uses it or ResetTrigger clears it.</summary>
        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            m_Triggers.Add(id);
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            m_Triggers.Remove(id);
        }

        // ---- states ----

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>Goes to the state at the next update; a state already playing is not restarted unless a time is given.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            GoTo(stateNameHash, layer, normalizedTime, -1f);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
        }

        /// <summary>Transitions to the state at the next update, over a duration given in lengths of the current state.</summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            GoTo(stateHashName, layer, normalizedTimeOffset, normalizedTransitionDuration);
        }

        void GoTo(int hash, int layer, float normalizedTime, float normalizedFade)
        {
            Bind();
            Layer l = GetLayer(layer < 0 ? 0 : layer, true);
            if (l == null)
            {
                return;
            }
            // A hash naming no controller state still plays here as a bare name; Unity logs that
            // the state could not be found instead.
            Run r = Resolve(hash);
            Run playing = l.next ?? l.current;
            if (float.IsNegativeInfinity(normalizedTime) && playing != null && playing.fullPathHash == r.fullPathHash)
            {
                return;
            }
            r.time = r.lastTime = (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime) * r.length;
            l.pending = r;
            l.pendingFade = normalizedFade > 0f && l.current != null ? normalizedFade * l.current.length : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Bind();
            Layer l = GetLayer(layerIndex);
            return l != null && l.current != null ? Info(l.current) : new AnimatorStateInfo();
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            Bind();
            Layer l = GetLayer(layerIndex);
            return l != null && l.next != null ? Info(l.next) : new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            Bind();
            Layer l = GetLayer(layerIndex);
            return l != null && l.next != null;
        }

        public float GetLayerWeight(int layerIndex)
        {
            Bind();
            Layer l = GetLayer(layerIndex);
            return l != null ? l.weight : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            Bind();
            Layer l = GetLayer(layerIndex, true);
            if (l != null)
            {
                l.weight = weight;
            }
        }

        /// <summary>This Animator's instance of a state behaviour of the controller, or null.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] all = GetBehaviours<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            Bind();
            List<T> list = new List<T>();
            if (m_Controller != null)
            {
                foreach (RuntimeAnimatorController.State s in m_Controller.m_States)
                {
                    foreach (StateMachineBehaviour b in Behaviours(s))
                    {
                        if (b is T && !list.Contains((T)b))
                        {
                            list.Add((T)b);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>Back to the default state at the next update, with parameters cleared.</summary>
        public void Rebind()
        {
            Bind();
            ResetState();
        }

        /// <summary>Advances the Animator by the given time now, enabled or not.</summary>
        public void Update(float deltaTime)
        {
            Bind();
            Step(deltaTime);
        }

        // ---- inner workings ----

        void Bind()
        {
            if (ReferenceEquals(m_Bound, m_Controller) && (m_Controller == null || m_Layers.Count > 0))
            {
                return;
            }
            m_Bound = m_Controller;
            m_Layers.Clear();
            m_Behaviours.Clear();
            if (m_Controller == null)
            {
                return;
            }
            foreach (RuntimeAnimatorController.State s in m_Controller.m_States)
            {
                List<StateMachineBehaviour> copies = new List<StateMachineBehaviour>();
                foreach (StateMachineBehaviour b in s.behaviours)
                {
                    if (b != null)
                    {
                        copies.Add(Object.Instantiate(b));
                    }
                }
                m_Behaviours[s] = copies.ToArray();
            }
            Layer baseLayer = new Layer();
            baseLayer.weight = 1f;
            m_Layers.Add(baseLayer);
        }

        Layer GetLayer(int index, bool create = false)
        {
            if (m_Controller == null || index < 0 || index > 31 || (!create && index >= m_Layers.Count))
            {
                return null;
            }
            while (m_Layers.Count <= index)
            {
                m_Layers.Add(new Layer());
            }
            return m_Layers[index];
        }

        void ResetState()
        {
            foreach (Layer l in m_Layers)
            {
                l.current = l.next = l.pending = null;
            }
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_Triggers.Clear();
        }

        StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State s)
        {
            StateMachineBehaviour[] list;
            return s != null && m_Behaviours.TryGetValue(s, out list) ? list : new StateMachineBehaviour[0];
        }

        Run Resolve(int hash)
        {
            Run r = new Run();
            RuntimeAnimatorController.State s = m_Controller != null ? m_Controller.FindState(hash) : null;
            if (s != null)
            {
                r.state = s;
                r.shortNameHash = s.shortNameHash;
                r.fullPathHash = s.fullPathHash;
                r.clip = s.clip;
                return r;
            }
            string name;
            lock (s_HashNames)
            {
                s_HashNames.TryGetValue(hash, out name);
            }
            r.shortNameHash = hash;
            r.fullPathHash = name != null && !name.Contains(".") ? StringToHash("Base Layer." + name) : hash;
            r.clip = name != null && m_Controller != null ? m_Controller.FindClip(name) : null;
            return r;
        }

        static AnimatorStateInfo Info(Run r)
        {
            return new AnimatorStateInfo(r.shortNameHash, r.fullPathHash, r.time / r.length, r.length, 1f, r.clip != null && r.clip.isLooping);
        }

        static void Tick()
        {
            foreach (Animator a in s_Live.ToArray())
            {
                if (a.m_Destroyed)
                {
                    s_Live.Remove(a);
                    continue;
                }
                if (a.m_GameObject == null || a.m_GameObject.m_IsPrefab)
                {
                    continue;
                }
                bool active = a.isActiveAndEnabled;
                if (active != a.m_WasActive)
                {
                    a.m_WasActive = active;
                    if (!active)
                    {
                        a.ResetState();
                    }
                }
                if (active)
                {
                    a.Bind();
                    // AnimatePhysics is stepped here with the frame's deltaTime; Unity steps such
                    // an Animator in the fixed update instead.
                    a.Step(a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }

        void Step(float dt)
        {
            if (m_Controller == null)
            {
                return;
            }
            float d = dt * m_Speed;
            for (int i = 0; i < m_Layers.Count; i++)
            {
                Layer l = m_Layers[i];
                // Only layer 0 starts in a default state and follows transitions; Unity runs the
                // state machine of every layer.
                if (i == 0 && l.current == null && l.pending == null && m_Controller.m_States.Count > 0)
                {
                    l.pending = Resolve(m_Controller.m_States[0].fullPathHash);
                }
                if (l.pending != null)
                {
                    Run r = l.pending;
                    l.pending = null;
                    Switch(i, r, l.pendingFade);
                }
                if (l.current == null)
                {
                    continue;
                }
                Advance(l.current, d);
                if (l.next != null)
                {
                    Advance(l.next, d);
                    l.fadeTime += Mathf.Abs(d);
                    if (l.fadeTime >= l.fadeDuration)
                    {
                        Finish(i);
                    }
                }
                else if (i == 0)
                {
                    FollowTransition(l);
                }
                Call(l.current, i, (b, info) => b.OnStateUpdate(this, info, i));
                if (l.next != null)
                {
                    Call(l.next, i, (b, info) => b.OnStateUpdate(this, info, i));
                }
            }
        }

        void Advance(Run r, float d)
        {
            r.lastTime = r.time;
            r.time += d;
            if (r.clip != null)
            {
                r.clip.SendEvents(m_GameObject, r.lastTime, r.time, r.clip.isLooping);
            }
        }

        // Enters the new state, then leaves the old one (at once, or when a fade ends).
        void Switch(int layer, Run to, float fade)
        {
            Layer l = m_Layers[layer];
            if (l.next != null)
            {
                Finish(layer);
            }
            if (l.current == null || fade <= 0f)
            {
                Run old = l.current;
                l.current = to;
                Call(to, layer, (b, info) => b.OnStateEnter(this, info, layer));
                if (old != null)
                {
                    Call(old, layer, (b, info) => b.OnStateExit(this, info, layer));
                }
                return;
            }
            l.next = to;
            l.fadeTime = 0f;
            l.fadeDuration = fade;
            Call(to, layer, (b, info) => b.OnStateEnter(this, info, layer));
        }

        void Finish(int layer)
        {
            Layer l = m_Layers[layer];
            Run old = l.current;
            l.current = l.next;
            l.next = null;
            Call(old, layer, (b, info) => b.OnStateExit(this, info, layer));
        }

        void FollowTransition(Layer l)
        {
            Run r = l.current;
            RuntimeAnimatorController.Transition chosen = Choose(m_Controller.m_AnyStateTransitions, r, true);
            if (chosen == null && r.state != null)
            {
                chosen = Choose(r.state.transitions, r, false);
            }
            if (chosen == null)
            {
                return;
            }
            foreach (RuntimeAnimatorController.Condition c in chosen.conditions)
            {
                if (c.op == "")
                {
                    m_Triggers.Remove(c.parameter);
                }
            }
            RuntimeAnimatorController.State target = m_Controller.FindState(StringToHash(chosen.to));
            if (target == null)
            {
                Debug.LogError("Animator: no state named " + chosen.to);
                return;
            }
            Switch(0, Resolve(target.fullPathHash), chosen.duration);
        }

        RuntimeAnimatorController.Transition Choose(List<RuntimeAnimatorController.Transition> transitions, Run r, bool fromAnyState)
        {
            foreach (RuntimeAnimatorController.Transition t in transitions)
            {
                if (t.exitTime < 0f && t.conditions.Length == 0)
                {
                    continue;
                }
                if (fromAnyState && r.state != null && r.state.name == t.to)
                {
                    continue;
                }
                if (t.exitTime >= 0f)
                {
                    float now = r.time / r.length;
                    float before = r.lastTime / r.length;
                    bool loop = r.clip != null && r.clip.isLooping;
                    if (now < t.exitTime || (loop && Mathf.Floor(now - t.exitTime) == Mathf.Floor(before - t.exitTime) && before >= t.exitTime))
                    {
                        continue;
                    }
                }
                bool ok = true;
                foreach (RuntimeAnimatorController.Condition c in t.conditions)
                {
                    ok &= Holds(c);
                }
                if (ok)
                {
                    return t;
                }
            }
            return null;
        }

        bool Holds(RuntimeAnimatorController.Condition c)
        {
            float number = m_Floats.ContainsKey(c.parameter) ? m_Floats[c.parameter] : GetInteger(c.parameter);
            switch (c.op)
            {
                case "":
                    return m_Triggers.Contains(c.parameter) || GetBool(c.parameter);
                case "!":
                    return !GetBool(c.parameter);
                case ">":
                    return number > c.threshold;
                case "<":
                    return number < c.threshold;
                case "==":
                    return number == c.threshold;
                default:
                    return number != c.threshold;
            }
        }

        void Call(Run r, int layer, Action<StateMachineBehaviour, AnimatorStateInfo> callback)
        {
            foreach (StateMachineBehaviour b in Behaviours(r.state))
            {
                try
                {
                    callback(b, Info(r));
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}
