// Stand-in for the engine's RuntimeAnimatorController: the states an Animator plays (clip, behaviours) and their transitions, which the host builds with AddState and AddTransition.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<State> m_States = new List<State>();
        internal readonly List<Transition> m_AnyStateTransitions = new List<Transition>();

        internal sealed class State
        {
            public string name;
            public int shortNameHash;
            public int fullPathHash;
            public AnimationClip clip;
            public StateMachineBehaviour[] behaviours;
            public readonly List<Transition> transitions = new List<Transition>();
        }

        internal sealed class Transition
        {
            public string to;
            public float exitTime;
            public float duration;
            public Condition[] conditions;
        }

        internal sealed class Condition
        {
            public int parameter;
            public string op;
            public float threshold;
        }

        public AnimationClip[] animationClips
        {
            get
            {
                List<AnimationClip> clips = new List<AnimationClip>();
                foreach (State s in m_States)
                {
                    if (s.clip != null && !clips.Contains(s.clip))
                    {
                        clips.Add(s.clip);
                    }
                }
                return clips.ToArray();
            }
        }

        /// <summary>Adds a state on the base layer; the first state added is the default one.</summary>
        public void AddState(string name, AnimationClip clip, params StateMachineBehaviour[] behaviours)
        {
            State s = new State();
            s.name = name;
            s.shortNameHash = Animator.StringToHash(name);
            s.fullPathHash = Animator.StringToHash("Base Layer." + name);
            s.clip = clip;
            s.behaviours = behaviours ?? new StateMachineBehaviour[0];
            m_States.Add(s);
        }

        /// <summary>Adds a transition from a state (null: from any state) to another. exitTime is the normalized
        /// time it waits for (negative: none); duration is in seconds. Each condition reads "Name" (a trigger
        /// or a true bool), "!Name" (a false bool), or "Name&gt;1", "Name&lt;1", "Name==1", "Name!=1".</summary>
        public void AddTransition(string from, string to, float exitTime, float duration, params string[] conditions)
        {
            Transition t = new Transition();
            t.to = to;
            t.exitTime = exitTime;
            t.duration = duration;
            List<Condition> list = new List<Condition>();
            foreach (string text in conditions ?? new string[0])
            {
                list.Add(Parse(text));
            }
            t.conditions = list.ToArray();
            if (from == null)
            {
                m_AnyStateTransitions.Add(t);
                return;
            }
            State s = FindState(Animator.StringToHash(from));
            if (s == null)
            {
                Debug.LogError("AddTransition: no state named " + from);
                return;
            }
            s.transitions.Add(t);
        }

        static Condition Parse(string text)
        {
            Condition c = new Condition();
            foreach (string op in new string[] { "==", "!=", ">", "<" })
            {
                int i = text.IndexOf(op, System.StringComparison.Ordinal);
                if (i > 0)
                {
                    c.parameter = Animator.StringToHash(text.Substring(0, i).Trim());
                    c.op = op;
                    c.threshold = float.Parse(text.Substring(i + op.Length).Trim(), System.Globalization.CultureInfo.InvariantCulture);
                    return c;
                }
            }
            c.op = text.StartsWith("!") ? "!" : "";
            c.parameter = Animator.StringToHash(text.TrimStart('!').Trim());
            return c;
        }

        internal State FindState(int hash)
        {
            foreach (State s in m_States)
            {
                if (s.shortNameHash == hash || s.fullPathHash == hash)
                {
                    return s;
                }
            }
            return null;
        }

        internal AnimationClip FindClip(string name)
        {
            foreach (State s in m_States)
            {
                if (s.clip != null && s.clip.name == name)
                {
                    return s.clip;
                }
            }
            return null;
        }
    }
}
