// Stand-in for the engine's player loop: the host drives frames; each runs Start, FixedUpdate, Update,
// coroutines, Invoke, LateUpdate, end of frame and pending destroys, on a fixed step of game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static List<GameObject> s_GameObjects = new List<GameObject>();
        internal static List<Object> s_ScriptableObjects = new List<Object>();
        static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Phase;

        /// <summary>Game time that one frame advances, in seconds.</summary>
        public static float FrameSeconds = 1f / 30f;

        /// <summary>Exceptions thrown by the game's code inside engine calls; each is logged too.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Raised each frame after Update and coroutines, for stand-in components that advance with time.</summary>
        internal static event Action PostUpdate;

        /// <summary>Raised by Reset, for stand-in classes that keep static state.</summary>
        internal static event Action OnReset;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        public static void Frame()
        {
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = FrameSeconds;
            Time.s_UnscaledTime += FrameSeconds;
            Time.s_DeltaTime = Mathf.Min(FrameSeconds, Time.maximumDeltaTime) * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Input.BeginFrame();
            RunStarts();
            Time.s_InFixedStep = true;
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                ForEach(s_Behaviours, "FixedUpdate");
                Physics.SimulateStep();
                StepCoroutines(typeof(WaitForFixedUpdate));
            }
            Time.s_InFixedStep = false;
            RunStarts();
            ForEach(s_Behaviours, "Update");
            StepCoroutines(null);
            RunInvokes();
            if (PostUpdate != null)
            {
                PostUpdate();
            }
            ForEach(s_Behaviours, "LateUpdate");
            StepCoroutines(typeof(WaitForEndOfFrame));
            RunDestroys();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.s_UnscaledTime + seconds - 1e-4f;
            while (Time.s_UnscaledTime < end)
            {
                Frame();
            }
        }

        /// <summary>Sends OnApplicationPause to every active behaviour, as the engine does on backgrounding.</summary>
        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends the app to the background for that long: focus and pause messages, unscaled time runs, no frames; with realTime it also waits that long, so the device clock moves.</summary>
        public static void Background(float seconds, bool realTime = false)
        {
            ApplicationFocus(false);
            ApplicationPause(true);
            if (realTime)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            }
            Time.s_UnscaledTime += seconds;
            ApplicationPause(false);
            ApplicationFocus(true);
        }

        public static void ApplicationFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        public static void ApplicationQuit()
        {
            // Only OnApplicationQuit is sent. Unity, when quitting, then also disables and
            // destroys every object, calling OnDisable and OnDestroy.
            Broadcast("OnApplicationQuit", null);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed && b.isActiveAndEnabled)
                {
                    CallMessage(b, message, arg);
                }
            }
        }

        /// <summary>Destroys every object and clears time, so a test starts from an empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (Object so in s_ScriptableObjects.ToArray())
            {
                DestroyNow(so);
            }
            s_GameObjects.Clear();
            s_ScriptableObjects.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Loading = false;
            Exceptions.Clear();
            Time.Reset();
            // Every Reset seeds with a fixed 0, so random sequences repeat from test to test.
            // Unity seeds differently on each launch.
            Random.InitState(0);
            if (OnReset != null)
            {
                OnReset();
            }
        }

        /// <summary>Flags a GameObject and its children as a prefab asset: kept out of the scene, no messages.</summary>
        public static void MarkPrefab(GameObject go)
        {
            go.m_IsPrefab = true;
            foreach (Transform child in go.transform.m_Children)
            {
                MarkPrefab(child.m_GameObject);
            }
        }

        internal static IEnumerable<Type> TypesOf(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                List<Type> list = new List<Type>();
                foreach (Type t in e.Types)
                {
                    if (t != null)
                    {
                        list.Add(t);
                    }
                }
                return list;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (go.m_Destroyed || go.m_IsPrefab || (!includeInactive && !go.activeInHierarchy))
                    {
                        continue;
                    }
                    if (type == typeof(GameObject) || type == typeof(Object))
                    {
                        yield return go;
                        if (type == typeof(GameObject))
                        {
                            continue;
                        }
                    }
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabled))
                        {
                            yield return c;
                        }
                    }
                }
            }
            else if (type == typeof(GameObject))
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && !go.m_IsPrefab && (includeInactive || go.activeInHierarchy))
                    {
                        yield return go;
                    }
                }
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                foreach (Object so in s_ScriptableObjects.ToArray())
                {
                    if (!so.m_Destroyed && type.IsInstanceOfType(so))
                    {
                        yield return so;
                    }
                }
            }
        }

        // ---- lifecycle ----

        static bool s_Loading;

        /// <summary>Holds back Awake and OnEnable while a host builds the scene, as a scene file is read before any of them.</summary>
        public static void BeginSceneLoad()
        {
            s_Loading = true;
        }

        /// <summary>Wakes the scene built since BeginSceneLoad: Awake then OnEnable, object by object, in creation order.</summary>
        public static void EndSceneLoad()
        {
            s_Loading = false;
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsPrefab)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    Cloner.AfterDeserialize(c);
                }
            }
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsPrefab || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour && !c.m_Destroyed)
                    {
                        Activate((MonoBehaviour)c);
                    }
                }
            }
        }

        internal static void RegisterBehaviour(MonoBehaviour b)
        {
            s_Behaviours.Add(b);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
            {
                return;
            }
            s_Behaviours.Add(b);
            if (!s_Loading && !c.m_GameObject.m_IsPrefab && c.m_GameObject.activeInHierarchy)
            {
                Activate(b);
            }
        }

        static void Activate(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                CallMessage(b, "Awake", null);
            }
            if (b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                CallMessage(b, "OnEnable", null);
                if (!b.m_Started && !s_StartQueue.Contains(b))
                {
                    s_StartQueue.Add(b);
                }
            }
        }

        static void Deactivate(MonoBehaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                CallMessage(b, "OnDisable", null);
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsPrefab || s_Loading)
            {
                return;
            }
            List<GameObject> list = new List<GameObject>();
            CollectHierarchy(go, list);
            foreach (GameObject g in list)
            {
                if (g.m_Destroyed || g.activeInHierarchy != nowActive)
                {
                    continue;
                }
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b == null || b.m_Destroyed)
                    {
                        continue;
                    }
                    if (nowActive)
                    {
                        Activate(b);
                    }
                    else
                    {
                        Deactivate(b);
                        StopCoroutines(b, co => true);
                    }
                }
            }
        }

        static void CollectHierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                CollectHierarchy(child.m_GameObject, list);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || s_Loading || b.m_GameObject == null || b.m_GameObject.m_IsPrefab || !b.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (b.m_Started || b.m_Destroyed)
                    {
                        continue;
                    }
                    if (!b.isActiveAndEnabled)
                    {
                        continue;
                    }
                    b.m_Started = true;
                    object result = CallMessage(b, "Start", null);
                    if (result is IEnumerator)
                    {
                        StartCoroutine(b, (IEnumerator)result, "Start");
                    }
                }
            }
        }

        static void ForEach(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.m_Started && !b.m_Destroyed && b.m_OnEnableCalled && FindMethod(b.GetType(), message, 0) != null)
                {
                    CallMessage(b, message, null);
                }
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            (Type, string, int) key = (type, name, args);
            MethodInfo found;
            if (s_MethodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(kAll))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && (args < 0 || m.GetParameters().Length == args))
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_MethodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message on an object if it has a method of that name; logs what it throws.</summary>
        internal static object CallMessage(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null && arg != null)
            {
                m = FindMethod(target.GetType(), name, 0);
                arg = null;
            }
            if (m == null)
            {
                return null;
            }
            return Call(target, m, arg == null ? new object[0] : new object[] { arg });
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Report(e);
            }
            return null;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>Calls a method by name with zero or one argument, as StartCoroutine(string) and Invoke do.</summary>
        internal static object CallByName(MonoBehaviour target, string name, object value, bool logMissing)
        {
            MethodInfo m = value != null ? FindMethod(target.GetType(), name, 1) : null;
            if (m == null)
            {
                m = FindMethod(target.GetType(), name, 0);
                value = null;
            }
            if (m == null)
            {
                m = FindMethod(target.GetType(), name, 1);
            }
            if (m == null)
            {
                if (logMissing)
                {
                    Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                }
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { value };
            return Call(target, m, args);
        }

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            if (go == null || !go.activeInHierarchy || go.m_IsPrefab)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m1 = FindMethod(c.GetType(), methodName, 1);
                MethodInfo m0 = FindMethod(c.GetType(), methodName, 0);
                if (m1 != null && (value != null || m0 == null))
                {
                    received = true;
                    Call(c, m1, new object[] { value });
                }
                else if (m0 != null)
                {
                    received = true;
                    Call(c, m0, new object[0]);
                }
            }
            return received;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Root = routine;
            co.m_MethodName = methodName;
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == (object)owner && match(co))
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                }
            }
        }

        static void Advance(Coroutine co)
        {
            co.m_LastStepFrame = Time.s_FrameCount;
            co.m_Wait = null;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    co.m_Stack.Push((IEnumerator)current);
                    continue;
                }
                Coroutine inner = current as Coroutine;
                if (inner != null && inner.m_Done)
                {
                    continue;
                }
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    co.m_WaitUntil = Time.time + seconds.m_Seconds;
                }
                co.m_Wait = current ?? (object)"null";
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, Type phase)
        {
            object w = co.m_Wait;
            if (phase == typeof(WaitForFixedUpdate) || phase == typeof(WaitForEndOfFrame))
            {
                return w != null && w.GetType() == phase;
            }
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
            {
                return false;
            }
            if (co.m_LastStepFrame == Time.s_FrameCount)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.s_Time >= co.m_WaitUntil;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_Done;
            }
            if (w is CustomYieldInstruction)
            {
                return !((CustomYieldInstruction)w).keepWaiting;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return true;
        }

        static void StepCoroutines(Type phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed)
                {
                    s_Coroutines.Remove(co);
                    continue;
                }
                if (Ready(co, phase))
                {
                    Advance(co);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner;
            e.method = method;
            e.time = Time.s_Time + time;
            e.repeat = repeat;
            s_Invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || Time.s_Time < e.time)
                {
                    continue;
                }
                if (e.owner.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.repeat > 0f)
                {
                    e.time += e.repeat;
                }
                else
                {
                    s_Invokes.Remove(e);
                }
                CallByName(e.owner, e.method, null, true);
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float time)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> p in s_PendingDestroy.ToArray())
            {
                if (Time.s_Time >= p.Value)
                {
                    s_PendingDestroy.Remove(p);
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_Children.ToArray())
                {
                    DestroyNow(child.m_GameObject);
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyNow(c);
                    }
                }
                Transform t = go.transform;
                if (t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                }
                t.m_Destroyed = true;
                go.m_Destroyed = true;
                s_GameObjects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (comp != null)
            {
                MonoBehaviour b = comp as MonoBehaviour;
                if (b != null)
                {
                    if (b.m_GameObject.activeInHierarchy)
                    {
                        Deactivate(b);
                    }
                    if (b.m_Awoken)
                    {
                        CallMessage(b, "OnDestroy", null);
                    }
                    StopCoroutines(b, co => true);
                    CancelInvokes(b, null);
                    s_Behaviours.Remove(b);
                }
                comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
                return;
            }
            if (obj is ScriptableObject)
            {
                CallMessage(obj, "OnDisable", null);
                CallMessage(obj, "OnDestroy", null);
                s_ScriptableObjects.Remove(obj);
            }
            obj.m_Destroyed = true;
        }
    }
}
