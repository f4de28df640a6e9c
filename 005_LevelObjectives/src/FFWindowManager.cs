/*
 * Keeps named stacks of inactive window roots for FFWindow components to borrow and return. At
 * Awake, each configured pool root's children are pushed into a stack keyed by that root's name,
 * and the first pool's name becomes the default used for empty names. PopWindow hands out a root,
 * and PushWindow takes one back and deactivates it. Each pool also carries tables of child paths
 * that windows use to find toggle and sprite children by index, and the manager holds shared
 * movement curves and audio clips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <description>
/// BrivaRo Window Manager is a collection of windows that can push and pop.
/// </description>
[ExecuteInEditMode]
public class FFWindowManager : SingletonMonoBehaviour<FFWindowManager> {
    [Serializable]
    public class ObjectSettings {
        public string m_Name;
        /// <summary>
        /// Path relative to a window root, passed to Transform.Find.
        /// </summary>
        public string m_Path;
    }

    [Serializable]
    public class WindowSettings {
        public Transform m_PoolRoot;
        public ObjectSettings[] m_GameObjects;
        public ObjectSettings[] m_SpriteObjects;

        /// <summary>
        /// Returns null when idx is past the table or the path is not found under root.
        /// </summary>
        public GameObject FindGameObject(Transform root, int idx) {
            if (idx < m_GameObjects.Length) {
                Transform trans = root.Find(m_GameObjects[idx].m_Path);
                if (trans != null) {
                    return trans.gameObject;
                }
            }
            return null;
        }

        public UISprite FindSpriteObject(Transform root, int idx) {
            if (idx < m_SpriteObjects.Length) {
                Transform trans = root.Find(m_SpriteObjects[idx].m_Path);
                if (trans != null) {
                    return trans.GetComponent<UISprite>();
                }
            }
            return null;
        }
    }

    public WindowSettings[] m_WindowPools;
    [Header("Movment")]
    public AnimationCurve m_WindowMovemnt_In;
    public AnimationCurve m_WindowMovemnt_Out;
    [Header("Audio")]
    public AudioPoolClip m_WindowAudioIn;
    public AudioPoolClip m_WindowAudioOut;

    /// <summary>
    /// Built once by InitWindowPools; the key is the pool root's name.
    /// </summary>
    Dictionary<string, Stack<Transform>> m_Windows;

    [SerializeField]
    [Header("Art Components")]
    string m_CloseButtonPath = string.Empty;

    /// <summary>
    /// Replaced at init by the first configured pool root's name.
    /// </summary>
    string m_DefaultPoolName = "WindowPool";

    #region Interface
    // Enumerator list of window names
    public string[] WindowNameList {
        get { return m_Windows.Keys.ToArray(); }
    }

    public string CloseButtonPath {
        get { return m_CloseButtonPath; }
    }

    /// <summary>
    /// Returns null for an unknown pool name or an empty stack, so callers must handle running out
    /// of windows.
    /// </summary>
    public Transform PopWindow(string windowName, Transform owner) {
        if (string.IsNullOrEmpty(windowName)) {
            windowName = m_DefaultPoolName;
        }
        if (m_Windows.ContainsKey(windowName) && m_Windows[windowName].Count > 0) {
            return m_Windows[windowName].Pop();
        }
        return null;
    }

    /// <summary>
    /// Null windows are ignored, and a window for an unknown pool name is neither stored nor
    /// deactivated.
    /// </summary>
    public void PushWindow(string windowName, Transform window) {
        if (window != null) {
            if (string.IsNullOrEmpty(windowName)) {
                windowName = m_DefaultPoolName;
            }
            if (m_Windows.ContainsKey(windowName)) {
                m_Windows[windowName].Push(window);
                window.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region UnityFunctions
    public override void Awake() {
        base.Awake();
        InitWindowPools();
    }
    #endregion

    #region Functions
    /// <summary>
    /// The null guard makes this run only once. With no pools configured, the children of the
    /// transform in m_Transform form the default pool.
    /// </summary>
    void InitWindowPools() {
        if (m_Windows == null) {
            m_Windows = new Dictionary<string, Stack<Transform>>();
            if (m_WindowPools == null || m_WindowPools.Length == 0) {
                InitWindowPool(m_Transform, m_DefaultPoolName);
            }
            else {
                for (int i = 0; i < m_WindowPools.Length; ++i) {
                    InitWindowPool(m_WindowPools[i].m_PoolRoot, m_WindowPools[i].m_PoolRoot.name);
                    if (i == 0) {
                        m_DefaultPoolName = m_WindowPools[i].m_PoolRoot.name;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A duplicate name logs an error but still pushes the root's children onto the existing stack.
    /// </summary>
    void InitWindowPool(Transform root, string poolName) {
        if (m_Windows != null) {
            if (!m_Windows.ContainsKey(poolName)) {
                m_Windows.Add(poolName, new Stack<Transform>());
            }
            else {
                Debug.LogError("Window pool already exists: " + poolName);
            }
            for (int i = 0; i < root.childCount; ++i) {
                PushWindow(poolName, root.GetChild(i));
            }
        }
    }
    #endregion
}
