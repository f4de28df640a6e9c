// Stand-in for the engine's serializer as Instantiate and scene loading use it: serialized fields
// (public or [SerializeField], not [NonSerialized]) are copied deeply, and references inside a cloned
// hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list;
            if (s_Fields.TryGetValue(type, out list))
            {
                return list;
            }
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (IsSerializableType(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            s_Fields[type] = list;
            return list;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Interface, abstract and object-typed fields are never serialized here, even with
            // [SerializeReference], which Unity honours for such fields.
            if (t.IsArray || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object))
            {
                return false;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return false;
            }
            if (t.Namespace == "UnityEngine" && t.IsValueType)
            {
                return true;
            }
            if (t.Assembly == typeof(object).Assembly || (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || t == typeof(AnimationCurve) || t == typeof(Gradient);
        }

        static bool IsPlainValue(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        /// <summary>Gives null strings, arrays, lists and [Serializable] classes the values a loaded object has.</summary>
        internal static void Normalize(object target)
        {
            NormalizeFields(target, 0);
        }

        static void NormalizeFields(object target, int depth)
        {
            // Nesting stops past depth 7 here, while Unity's serializer goes to depth 10 before it
            // gives up.
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object v = f.GetValue(target);
                Type t = f.FieldType;
                if (v == null)
                {
                    v = DefaultFor(t, depth);
                    if (v != null)
                    {
                        f.SetValue(target, v);
                    }
                }
                else if (!t.IsValueType && !IsPlainValue(t) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !(v is IList))
                {
                    NormalizeFields(v, depth + 1);
                }
            }
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (!t.IsValueType && depth < 7)
            {
                try
                {
                    object o = Activator.CreateInstance(t, true);
                    NormalizeFields(o, depth + 1);
                    return o;
                }
                catch (MissingMethodException)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>Calls OnAfterDeserialize on the object and the serialized objects inside it, innermost first, as a load does.</summary>
        internal static void AfterDeserialize(object target)
        {
            AfterDeserialize(target, 0);
        }

        static void AfterDeserialize(object target, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object v = f.GetValue(target);
                if (v == null || v is Object || IsPlainValue(v.GetType()))
                {
                    continue;
                }
                if (v is IList)
                {
                    foreach (object item in (IList)v)
                    {
                        if (item != null && !(item is Object) && !IsPlainValue(item.GetType()))
                        {
                            AfterDeserialize(item, depth + 1);
                        }
                    }
                }
                else if (!v.GetType().IsValueType)
                {
                    AfterDeserialize(v, depth + 1);
                }
            }
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnAfterDeserialize();
            }
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            if (sourceGo == null && original is Component)
            {
                sourceGo = ((Component)original).gameObject;
            }
            if (sourceGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.name = original.name + "(Clone)";
                // Fields are copied by reflection, and OnBeforeSerialize is never called on the
                // original, unlike Unity's Instantiate, which calls it.
                CopyFields(original, copy, new Dictionary<object, object>());
                AfterDeserialize(copy);
                if (copy is ScriptableObject)
                {
                    Engine.CallMessage(copy, "Awake", null);
                    Engine.CallMessage(copy, "OnEnable", null);
                }
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CreateShell(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                    AfterDeserialize(pair.Value);
                    Behaviour b = pair.Key as Behaviour;
                    if (b != null)
                    {
                        ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                    }
                }
            }
            Transform t = clone.transform;
            Transform src = sourceGo.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null && worldSpace)
            {
                t.localPosition = src.position;
                t.localRotation = src.rotation;
                t.SetParent(parent, true);
            }
            else
            {
                t.SetParent(parent, false);
            }
            clone.m_ActiveSelf = sourceGo.m_ActiveSelf;
            bool prefab = parent != null && parent.gameObject.m_IsPrefab;
            if (prefab)
            {
                Engine.MarkPrefab(clone);
            }
            else if (clone.activeInHierarchy)
            {
                Engine.HierarchyActivationChanged(clone, true);
            }
            if (original is Component)
            {
                return (Object)map[original];
            }
            return clone;
        }

        static GameObject CreateShell(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.m_ActiveSelf = false;
            go.layer = source.layer;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            Transform st = source.transform;
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject childClone = CreateShell(child.m_GameObject, map);
                childClone.m_ActiveSelf = child.m_GameObject.m_ActiveSelf;
                childClone.transform.m_Parent = t;
                t.m_Children.Add(childClone.transform);
            }
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour)
                {
                    Engine.RegisterBehaviour((MonoBehaviour)c);
                }
            }
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, 0));
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                return DefaultFor(declared, depth);
            }
            Type t = v.GetType();
            if (v is Object)
            {
                object mapped;
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            if (IsPlainValue(t) || depth > 7)
            {
                return v;
            }
            if (t.IsArray)
            {
                Array src = (Array)v;
                Type et = t.GetElementType();
                Array arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    arr.SetValue(CopyValue(src.GetValue(i), et, map, depth + 1), i);
                }
                return arr;
            }
            if (v is IList && t.IsGenericType)
            {
                IList src = (IList)v;
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in src)
                {
                    list.Add(CopyValue(item, et, map, depth + 1));
                }
                return list;
            }
            if (v is AnimationCurve)
            {
                AnimationCurve c = new AnimationCurve(((AnimationCurve)v).keys);
                c.preWrapMode = ((AnimationCurve)v).preWrapMode;
                c.postWrapMode = ((AnimationCurve)v).postWrapMode;
                return c;
            }
            if (v is Gradient)
            {
                Gradient g = new Gradient();
                g.SetKeys(((Gradient)v).colorKeys, ((Gradient)v).alphaKeys);
                g.mode = ((Gradient)v).mode;
                return g;
            }
            object copy = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in SerializedFields(t))
            {
                f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            }
            return copy;
        }
    }
}
