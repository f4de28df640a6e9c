using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.DesignPatterns.ServiceLocators
{
    /// <summary>
    /// Hands out the scene's services by type. Nothing registers them: the first active component
    /// that is or implements the type is found in the scene and kept until it is destroyed.
    /// </summary>
    public class ServiceLocator : SingletonMonoBehaviour<ServiceLocator>
    {
        private Dictionary<Type, UnityEngine.Object> m_Services = new Dictionary<Type, UnityEngine.Object>();

        /// <summary>
        /// Null when no active component of the type is in the scene; the next call looks again.
        /// </summary>
        public T GetService<T>() where T : class
        {
            UnityEngine.Object lService;
            // A destroyed service compares equal to null, so it is looked up again.
            if (!m_Services.TryGetValue(typeof(T), out lService) || lService == null)
            {
                lService = FindObjectOfType(typeof(T));
                if (lService == null)
                {
                    m_Services.Remove(typeof(T));
                    return null;
                }
                m_Services[typeof(T)] = lService;
            }
            return lService as T;
        }
    }
}
