/*
 * Generic singleton base for NGUI panels. Instance is resolved lazily through the UI panel lookup
 * by type name, or set by the first Awake. Later duplicates only log a warning. Show and Hide
 * toggle the GameObject cached in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SingletonUIPanel<T> : MonoBehaviour where T : class
{
    protected GameObject m_GameObject;
    protected Transform m_Transform;

    private static T m_instance;
    public static T Instance
    {
        get
        {
            if (SingletonUIPanel<T>.m_instance == null)
            {
                // Looks up the panel and the component by the type's name, so the panel name must
                // match T's class name.
                UIPanel panel = SingletonMonoBehaviour<UI>.Instance.GetPanel(typeof(T).Name);
                if (panel != null)
                {
                    SingletonUIPanel<T>.m_instance = panel.GetComponent(typeof(T).Name) as T;
                }
            }
            return SingletonUIPanel<T>.m_instance;
        }
    }

    public virtual void Awake()
    {
        // A duplicate returns before caching, so its m_GameObject stays null and its Show and Hide
        // would fail.
        if (m_instance != null && this as T != m_instance)
        {
            Debug.LogWarning(string.Format("<color=red>{0} Singleton is duplicating!</color>", GetType().Name));
            return;
        }

        m_instance = this as T;
        m_Transform = transform;
        m_GameObject = gameObject;

        DontDestroyOnLoad(gameObject);
    }

    public void Show()
    {
        m_GameObject.SetActive(true);
    }

    public void Hide()
    {
        m_GameObject.SetActive(false);
    }
}
