/*
 * Finds MonoBehaviours on a GameObject, its children or its ancestors that can be cast to an
 * interface type T, using plain type tests on the attached components. GetInterfaceInParent climbs
 * from a transform to the root, calling GetInterface on each object until one matches.
 * BuildInterfaceMap separately scans every loaded assembly for Component types implementing an
 * interface and caches that list per interface in interfaceTypeMap.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;

// Extension methods for finding components that implement a certain interface.
public static class GameObject_GetInterfacesInChildren
{
    /// <summary>
    /// Filled once per interface type and never cleared, so types loaded after the first scan for
    /// an interface are not added.
    /// </summary>
    public static Dictionary<Type, List<Type>> interfaceTypeMap = new Dictionary<Type, List<Type>>();

    static List<Type> BuildInterfaceMap(Type _interfaceType)
    {
        // A cache hit returns the stored list itself, so changes a caller makes to it change the
        // cache.
        if(interfaceTypeMap.TryGetValue(_interfaceType, out List<Type> candidateTypes))
        {
            return candidateTypes;
        }
        else
        {
            Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            // Keeps only types that are Components and also implement the requested interface.
            var query = from assembly in allAssemblies
                        from type in assembly.GetTypes()
                        where typeof(Component).IsAssignableFrom(type) &&
                        _interfaceType.IsAssignableFrom(type)
                        select type;

            candidateTypes = new List<Type>(query);

            interfaceTypeMap.Add(_interfaceType, candidateTypes);

            return candidateTypes;
        }
    }

    /// <summary>
    /// Searches the object itself and its descendants. Only MonoBehaviour-derived components are
    /// tested, so built-in components are never returned.
    /// </summary>
    public static List<T> GetInterfacesInChildren<T>(this GameObject gameObject, bool _includeInactive) where T : class
    {
        MonoBehaviour[] monoBehaviours = gameObject.GetComponentsInChildren<MonoBehaviour>(_includeInactive);
        List<T> interfaces = new List<T>(16);
        for(int i = 0; i < monoBehaviours.Length; i++)
        {
            if(monoBehaviours[i] is T tInterface)
            {
                interfaces.Add(tInterface);
            }
        }
        return interfaces;
    }

    public static T GetInterface<T>(this GameObject gameObject) where T : class
    {
        Component[] monoBehaviours = gameObject.GetComponents(typeof(MonoBehaviour));
        T tInterface = default;
        for(int i = 0; i < monoBehaviours.Length; i++)
        {
            // Null entries are skipped before the cast.
            if(monoBehaviours[i] == null) continue;
            // The first match in component order wins; null is returned when none match.
            tInterface = monoBehaviours[i] as T;
            if(tInterface != null)
            {
                return tInterface;
            }
        }

        return null;
    }

    public static List<T> GetInterfaces<T>(this GameObject gameObject) where T : class
    {
        Component[] monoBehaviours = gameObject.GetComponents(typeof(MonoBehaviour));
        List<T> interfaces = new List<T>(monoBehaviours.Length);
        T tInterface = default;
        for(int i = 0; i < monoBehaviours.Length; i++)
        {
            if(monoBehaviours[i] == null) continue;
            tInterface = monoBehaviours[i] as T;
            if(monoBehaviours[i] is T)
            {
                interfaces.Add(tInterface);
            }
        }

        return interfaces;
    }

    public static T GetInterfaceInParent<T>(this GameObject gameObject) where T : class
    {
        return gameObject.transform.GetInterfaceInParent<T>();
    }

    /// <summary>
    /// Starts at the given transform, so a match on the object itself beats any parent; returns
    /// null after passing the root.
    /// </summary>
    public static T GetInterfaceInParent<T>(this Transform transform) where T : class
    {
        while(transform != null)
        {
            T tInterface = transform.gameObject.GetInterface<T>();
            if(tInterface != null)
            {
                return tInterface;
            }

            transform = transform.parent;
        }
        return null;
    }
}
