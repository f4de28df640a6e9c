// Stand-in for the engine's ScriptableObject: a data object with Awake, OnEnable, OnDisable and OnDestroy.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Cloner.Normalize(so);
            Engine.CallMessage(so, "Awake", null);
            Engine.CallMessage(so, "OnEnable", null);
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type t in Engine.TypesOf(a))
                {
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t))
                    {
                        return CreateInstance(t);
                    }
                }
            }
            return null;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// Empty here, while Unity marks the object as changed so the editor saves it.
        /// </summary>
        public void SetDirty()
        {
        }
    }
}
