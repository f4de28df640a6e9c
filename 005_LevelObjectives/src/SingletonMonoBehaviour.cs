using UnityEngine;

/// <summary>
/// One instance of T a scene. Awake registers it; until then Instance finds it in the scene.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;

    protected Transform m_Transform;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// The same instance, found without waiting for Awake, for code that runs outside play.
    /// </summary>
    public static T EditorInstance
    {
        get { return Instance; }
    }

    public virtual void Awake()
    {
        m_Instance = this as T;
        m_Transform = transform;
    }
}
