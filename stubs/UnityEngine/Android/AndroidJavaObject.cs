// Stand-in for the engine's AndroidJavaObject: there is no Java here, so calls do nothing and answer empty (an empty object, "" or the type's default).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Empty<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Empty<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Empty<T>(fieldName);
        }

        public override string ToString()
        {
            return m_ClassName;
        }

        /// <summary>An object answer is an empty Java object, so chained calls also do nothing; text is "".</summary>
        static T Empty<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaClass))
            {
                return (T)(object)new AndroidJavaClass(member);
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(member);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)string.Empty;
            }
            return default(T);
        }
    }
}
