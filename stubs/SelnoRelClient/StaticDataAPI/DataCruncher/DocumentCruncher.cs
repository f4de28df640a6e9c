// Stand-in for the game-server client's data cruncher: turns JSON documents into the typed objects they describe ("$type" names a class) and back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace SelnoRelClient.StaticDataAPI.DataCruncher
{
    public static class DocumentCruncher
    {
        public const string kTypeKey = "$type";

        const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>A copy of the document in which every object that names a "$type" is that object.</summary>
        public static object Crunch(object raw)
        {
            Dictionary<string, object> dictionary = raw as Dictionary<string, object>;
            if (dictionary != null)
            {
                if (dictionary.ContainsKey(kTypeKey))
                {
                    return ConvertTo(dictionary, typeof(object));
                }
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> entry in dictionary)
                {
                    copy[entry.Key] = Crunch(entry.Value);
                }
                return copy;
            }
            List<object> list = raw as List<object>;
            if (list != null)
            {
                List<object> copy = new List<object>(list.Count);
                foreach (object item in list)
                {
                    copy.Add(Crunch(item));
                }
                return copy;
            }
            return raw;
        }

        /// <summary>The object the "$type" of the dictionary names, with its fields from the other keys; the dictionary itself when it names none.</summary>
        public static object ConvertObject(Dictionary<string, object> raw)
        {
            if (raw == null || !raw.ContainsKey(kTypeKey))
            {
                return raw;
            }
            return ConvertTo(raw, typeof(object));
        }

        public static object ConvertTo(object raw, Type target)
        {
            if (raw == null)
            {
                return target.IsValueType ? Activator.CreateInstance(target) : null;
            }
            Dictionary<string, object> dictionary = raw as Dictionary<string, object>;
            if (dictionary != null)
            {
                return ConvertDictionary(dictionary, target);
            }
            List<object> list = raw as List<object>;
            if (list != null)
            {
                return ConvertList(list, target);
            }
            return ConvertValue(raw, target);
        }

        /// <summary>Sets the target's fields from the dictionary's keys.</summary>
        public static void Populate(object target, Dictionary<string, object> raw)
        {
            foreach (KeyValuePair<string, object> entry in raw)
            {
                if (entry.Key == kTypeKey)
                {
                    continue;
                }
                SetMember(target, entry.Key, entry.Value);
            }
        }

        /// <summary>The object's serialized fields as a document, with its "$type".</summary>
        public static Dictionary<string, object> ToDocument(object obj)
        {
            Dictionary<string, object> document = new Dictionary<string, object>();
            document[kTypeKey] = obj.GetType().Name;
            for (Type type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(kMembers))
                {
                    if (IsSerialized(field) && !document.ContainsKey(field.Name))
                    {
                        document[field.Name] = ToDocumentValue(field.GetValue(obj));
                    }
                }
            }
            return document;
        }

        /// <summary>A value as it goes into a document: objects become documents, lists lists, enums their names.</summary>
        public static object ToDocumentValue(object value)
        {
            if (value == null || value is string || value is bool || value is Enum || value.GetType().IsPrimitive)
            {
                return value is Enum ? value.ToString() : value;
            }
            if (value is IDictionary)
            {
                Dictionary<string, object> copy = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    copy[entry.Key.ToString()] = ToDocumentValue(entry.Value);
                }
                return copy;
            }
            if (value is IEnumerable)
            {
                List<object> copy = new List<object>();
                foreach (object item in (IEnumerable)value)
                {
                    copy.Add(ToDocumentValue(item));
                }
                return copy;
            }
            return ToDocument(value);
        }

        static object ConvertDictionary(Dictionary<string, object> raw, Type target)
        {
            object typeName;
            Type type = target;
            if (raw.TryGetValue(kTypeKey, out typeName))
            {
                type = ResolveType(typeName as string);
                if (!target.IsAssignableFrom(type))
                {
                    throw new InvalidDataException(string.Format("'{0}' is not a {1}", typeName, target.Name));
                }
            }
            if (type == typeof(object) || type == typeof(Dictionary<string, object>))
            {
                return Crunch(raw);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && type.GetGenericArguments()[0] == typeof(string))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                Type valueType = type.GetGenericArguments()[1];
                foreach (KeyValuePair<string, object> entry in raw)
                {
                    dictionary[entry.Key] = ConvertTo(entry.Value, valueType);
                }
                return dictionary;
            }
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidDataException(string.Format("an object of the abstract type {0} names no \"{1}\"", type.Name, kTypeKey));
            }
            object result = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            Populate(result, raw);
            return result;
        }

        static object ConvertList(List<object> raw, Type target)
        {
            if (target.IsArray)
            {
                Type elementType = target.GetElementType();
                Array array = Array.CreateInstance(elementType, raw.Count);
                for (int i = 0; i < raw.Count; i++)
                {
                    array.SetValue(ConvertTo(raw[i], elementType), i);
                }
                return array;
            }
            if (target.IsGenericType && target.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(target);
                Type elementType = target.GetGenericArguments()[0];
                foreach (object item in raw)
                {
                    list.Add(ConvertTo(item, elementType));
                }
                return list;
            }
            if (target == typeof(object))
            {
                return Crunch(raw);
            }
            throw new InvalidDataException(string.Format("a list can't be a {0}", target.Name));
        }

        static object ConvertValue(object raw, Type target)
        {
            Type type = Nullable.GetUnderlyingType(target) ?? target;
            if (type == typeof(object) || type.IsInstanceOfType(raw) && !type.IsEnum)
            {
                return raw;
            }
            if (type.IsEnum)
            {
                string name = raw as string;
                return name != null ? Enum.Parse(type, name, true) : Enum.ToObject(type, Convert.ToInt64(raw, CultureInfo.InvariantCulture));
            }
            if (type == typeof(string))
            {
                return Convert.ToString(raw, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        static void SetMember(object target, string name, object raw)
        {
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, kMembers);
                if (field != null && !field.IsInitOnly && !field.IsLiteral && (field.IsPublic || IsSerialized(field)))
                {
                    field.SetValue(target, ConvertTo(raw, field.FieldType));
                    return;
                }
                PropertyInfo property = type.GetProperty(name, kMembers);
                if (property != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, ConvertTo(raw, property.PropertyType));
                    return;
                }
            }
            throw new InvalidDataException(string.Format("{0} has no member '{1}'", target.GetType().Name, name));
        }

        static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>A type by full name, or by short name with the client's own types first.</summary>
        static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidDataException("an empty \"" + kTypeKey + "\"");
            }
            Type found;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out found))
                {
                    return found;
                }
            }
            Type own = null;
            Type other = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    if (type.FullName == name)
                    {
                        own = type;
                        break;
                    }
                    if (type.Name == name)
                    {
                        if (type.Namespace != null && type.Namespace.StartsWith("SelnoRelClient", StringComparison.Ordinal))
                        {
                            own = own ?? type;
                        }
                        else
                        {
                            other = other ?? type;
                        }
                    }
                }
                if (own != null && own.FullName == name)
                {
                    break;
                }
            }
            found = own ?? other;
            if (found == null)
            {
                throw new InvalidDataException(string.Format("no type named '{0}'", name));
            }
            lock (s_Types)
            {
                s_Types[name] = found;
            }
            return found;
        }
    }
}
