// Stand-in for the engine's JsonUtility: serialized fields to and from JSON by the engine's rules; object references as {"instanceID":N}, or {"$res":"path"} read through Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int kMaxDepth = 10;
        const BindingFlags kInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly Dictionary<Type, List<KeyValuePair<string, FieldInfo>>> s_Members = new Dictionary<Type, List<KeyValuePair<string, FieldInfo>>>();
        static readonly Dictionary<int, WeakReference<Object>> s_Written = new Dictionary<int, WeakReference<Object>>();

        // The names the engine writes for the private fields of its own types.
        static readonly Dictionary<string, string> s_EngineNames = new Dictionary<string, string>
        {
            { "Rect.m_XMin", "x" }, { "Rect.m_YMin", "y" }, { "Rect.m_Width", "width" }, { "Rect.m_Height", "height" },
            { "Keyframe.m_Time", "time" }, { "Keyframe.m_Value", "value" }, { "Keyframe.m_InTangent", "inSlope" },
            { "Keyframe.m_OutTangent", "outSlope" }, { "Keyframe.m_TangentMode", "tangentMode" },
            { "LayerMask.m_Mask", "m_Bits" },
            { "AnimationCurve.m_Keys", "m_Curve" }, { "AnimationCurve.m_PreWrapMode", "m_PreInfinity" }, { "AnimationCurve.m_PostWrapMode", "m_PostInfinity" },
        };

        static JsonUtility()
        {
            Engine.OnReset += s_Written.Clear;
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object obj = FromJson(json, typeof(T));
            return obj == null ? default(T) : (T)obj;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (type.IsAbstract || type.IsSubclassOf(typeof(Object)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object obj = New(type);
            Read(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour) && !(objectToOverwrite is ScriptableObject))
            {
                throw new ArgumentException("Engine types cannot be overwritten from JSON");
            }
            Read(json, objectToOverwrite);
        }

        // ---- members ----

        static bool IsEngineType(Type t)
        {
            return t.Namespace == "UnityEngine" && !typeof(Object).IsAssignableFrom(t) && (t.IsValueType || t == typeof(AnimationCurve) || t == typeof(Gradient));
        }

        /// <summary>The serialized fields of a type with their names, base class first; every field for the engine's own structs.</summary>
        static List<KeyValuePair<string, FieldInfo>> Members(Type type)
        {
            List<KeyValuePair<string, FieldInfo>> members;
            if (s_Members.TryGetValue(type, out members))
            {
                return members;
            }
            members = new List<KeyValuePair<string, FieldInfo>>();
            if (IsEngineType(type))
            {
                foreach (FieldInfo f in type.GetFields(kInstance))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        string name;
                        if (!s_EngineNames.TryGetValue(type.Name + "." + f.Name, out name))
                        {
                            name = f.Name;
                        }
                        members.Add(new KeyValuePair<string, FieldInfo>(name, f));
                    }
                }
            }
            else
            {
                List<FieldInfo> fields = Cloner.SerializedFields(type);
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null; t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                HashSet<string> names = new HashSet<string>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in fields)
                    {
                        if (f.DeclaringType == t && !IsSystemCollection(f.FieldType) && names.Add(f.Name))
                        {
                            members.Add(new KeyValuePair<string, FieldInfo>(f.Name, f));
                        }
                    }
                }
            }
            s_Members[type] = members;
            return members;
        }

        /// <summary>.NET's own [Serializable] types (Dictionary, HashSet, DateTime, ...) that the engine doesn't serialize.</summary>
        static bool IsSystemCollection(Type t)
        {
            if (t.IsArray || IsList(t))
            {
                t = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
            }
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));
        }

        static FieldInfo FindMember(List<KeyValuePair<string, FieldInfo>> members, string name)
        {
            foreach (KeyValuePair<string, FieldInfo> m in members)
            {
                if (m.Key == name || m.Value.Name == name)
                {
                    return m.Value;
                }
            }
            foreach (KeyValuePair<string, FieldInfo> m in members)
            {
                foreach (FormerlySerializedAsAttribute former in m.Value.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                {
                    if (former.oldName == name)
                    {
                        return m.Value;
                    }
                }
            }
            return null;
        }

        static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static object New(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            ISerializationCallbackReceiver receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnBeforeSerialize();
            }
            w.WriteStartObject();
            if (depth <= kMaxDepth)
            {
                foreach (KeyValuePair<string, FieldInfo> m in Members(type))
                {
                    w.WritePropertyName(m.Key);
                    WriteValue(w, m.Value.FieldType, m.Value.GetValue(obj), depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t == typeof(float))
            {
                WriteNumber(w, ((float)v).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (t == typeof(double))
            {
                WriteNumber(w, ((double)v).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (t == typeof(char))
            {
                w.WriteNumberValue((int)(char)v);
            }
            else if (t.IsEnum)
            {
                w.WriteRawValue(Convert.ToString(Convert.ChangeType(v, Enum.GetUnderlyingType(t)), CultureInfo.InvariantCulture));
            }
            else if (t.IsPrimitive)
            {
                w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = (Object)v;
                w.WriteStartObject();
                w.WriteNumber("instanceID", o == null ? 0 : o.GetInstanceID());
                w.WriteEndObject();
                if (o != null)
                {
                    s_Written[o.GetInstanceID()] = new WeakReference<Object>(o);
                }
            }
            else if (t.IsArray || IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null && depth <= kMaxDepth)
                {
                    foreach (object item in (IList)v)
                    {
                        WriteValue(w, et, item, depth + 1);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                // A null [Serializable] class is written as a new one, as the engine does.
                object obj = v ?? New(t);
                if (obj == null)
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
                else
                {
                    WriteObject(w, obj, t, depth);
                }
            }
        }

        static void WriteNumber(Utf8JsonWriter w, string s)
        {
            if (s == "NaN" || s == "Infinity" || s == "-Infinity")
            {
                w.WriteStringValue(s);
            }
            else
            {
                w.WriteRawValue(s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s);
            }
        }

        // ---- reading ----

        static void Read(string json, object target)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                ReadObject(doc.RootElement, target, target.GetType(), 0);
            }
        }

        static void ReadObject(JsonElement e, object target, Type type, int depth)
        {
            List<KeyValuePair<string, FieldInfo>> members = Members(type);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = FindMember(members, p.Name);
                if (f != null)
                {
                    f.SetValue(target, ReadValue(p.Value, f.FieldType, f.GetValue(target), depth + 1));
                }
            }
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnAfterDeserialize();
            }
        }

        /// <summary>The value a JSON element gives a field of a type; the current value where the element doesn't fit.</summary>
        static object ReadValue(JsonElement e, Type t, object current, int depth)
        {
            JsonValueKind kind = e.ValueKind;
            if (t == typeof(string))
            {
                if (kind == JsonValueKind.String)
                {
                    return e.GetString();
                }
                return kind == JsonValueKind.Number ? e.GetRawText() : current;
            }
            if (t == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False)
                {
                    return e.GetBoolean();
                }
                return kind == JsonValueKind.Number ? e.GetDouble() != 0 : current;
            }
            if (t == typeof(char))
            {
                if (kind == JsonValueKind.String)
                {
                    string s = e.GetString();
                    return s.Length > 0 ? s[0] : current;
                }
                int code;
                return kind == JsonValueKind.Number && e.TryGetInt32(out code) ? (char)code : current;
            }
            if (t.IsEnum)
            {
                object value;
                long number;
                if (kind == JsonValueKind.Number)
                {
                    return e.TryGetInt64(out number) ? Enum.ToObject(t, number) : current;
                }
                if (kind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out value))
                {
                    return value;
                }
                return current;
            }
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
            {
                double d;
                if (kind == JsonValueKind.Number)
                {
                    d = e.GetDouble();
                }
                else if (kind != JsonValueKind.String || !double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return current;
                }
                return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t.IsPrimitive)
            {
                if (kind != JsonValueKind.Number)
                {
                    return current;
                }
                try
                {
                    long l;
                    ulong ul;
                    if (e.TryGetInt64(out l))
                    {
                        return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                    }
                    if (e.TryGetUInt64(out ul))
                    {
                        return Convert.ChangeType(ul, t, CultureInfo.InvariantCulture);
                    }
                    return Convert.ChangeType(Math.Truncate(e.GetDouble()), t, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    return current;
                }
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return kind == JsonValueKind.Object ? ReadReference(e, t) : kind == JsonValueKind.Null ? null : current;
            }
            if (depth > kMaxDepth)
            {
                return current;
            }
            if (t.IsArray || IsList(t))
            {
                if (kind != JsonValueKind.Array)
                {
                    return current;
                }
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(et, e.GetArrayLength()) : (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    object value = ReadValue(item, et, et.IsValueType ? Activator.CreateInstance(et) : null, depth + 1);
                    if (t.IsArray)
                    {
                        list[i++] = value;
                    }
                    else
                    {
                        list.Add(value);
                    }
                }
                return list;
            }
            if (kind != JsonValueKind.Object)
            {
                return current;
            }
            object target = current ?? New(t);
            if (target != null)
            {
                ReadObject(e, target, t, depth);
            }
            return target ?? current;
        }

        /// <summary>{"$res":"path"} loads the asset at that path; {"instanceID":N} finds the live object with that id.</summary>
        static Object ReadReference(JsonElement e, Type t)
        {
            JsonElement value;
            if (e.TryGetProperty("$res", out value) && value.ValueKind == JsonValueKind.String)
            {
                Object asset = Resources.Load(value.GetString(), t);
                if (asset == null)
                {
                    Debug.LogWarning("JsonUtility: no " + t.Name + " at Resources path '" + value.GetString() + "'");
                }
                return asset;
            }
            int id;
            if (!e.TryGetProperty("instanceID", out value) || value.ValueKind != JsonValueKind.Number || !value.TryGetInt32(out id) || id == 0)
            {
                return null;
            }
            WeakReference<Object> written;
            Object found;
            if (s_Written.TryGetValue(id, out written) && written.TryGetTarget(out found) && found != null && t.IsInstanceOfType(found))
            {
                return found;
            }
            List<Object> live = new List<Object>(Engine.FindObjects(t, true));
            if (t != typeof(GameObject) && t.IsAssignableFrom(typeof(GameObject)))
            {
                live.AddRange(Engine.FindObjects(typeof(GameObject), true));
            }
            foreach (Object o in live)
            {
                if (o.GetInstanceID() == id)
                {
                    return o;
                }
            }
            return null;
        }
    }
}
