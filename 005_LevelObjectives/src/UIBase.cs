using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIBase serves as the foundation of a singleton &quot;manager&quot; class for the UI of the game. 
/// It serves as the first interface into each UI scene, fetching and storing the necessary 
/// NGUI data from the scene. 
/// 
/// This class is a Facade, providing a simplified interface for the numerous lookups we must 
/// do for NGUI components <see cref="UIPanel"/> and others. 
/// 
/// The primary loop of the UI code involves clicking on a button (&quot;click&quot; handlers are 
/// attached in code), which causes a new panel to display and the previously active panel to hide. 
/// It is very common for UIBase subclasses to have their functions defined as NGUI event 
/// callbacks. 
/// </summary>
/// <typeparam name="T">SubClass of UIBase</typeparam>
public class UIBase<T> : SingletonMonoBehaviour<T> where T : UIBase<T>
{
	public delegate void PanelChanged(UIPanel p);

	public UIAtlas[] m_AtlasList;

	protected Dictionary<string, UIPanel> m_PanelList;
    private Dictionary<string, UISprite> m_SpriteList;
    private Dictionary<string, UITexture> m_TextureList;
    private Dictionary<string, UILabel> m_LabelList;
    private Dictionary<string, UIButton> m_ButtonList;

    private List<string> m_ActivePanels;

    /// <summary>
    /// Fires off whenever a panel is activated 
    /// Use <see cref="SingletonMonoBehaviour{T}.Instance"/> to access panels in UIBase subclass.
    /// </summary>
    public event PanelChanged OnPanelEnabled;

    /// <summary>
    /// Fires off whenever a panel is deactivated 
    /// Use <see cref="SingletonMonoBehaviour{T}.Instance"/> to access panels in UIBase subclass.
    /// </summary>
    public event PanelChanged OnPanelDisabled;

    /// <summary>
    /// Whether all panels are deactivated when the UI Scene is initialized.
    /// </summary>
    protected virtual bool DisablePanelsOnInit
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Disables the panels holding the current tween, button and event trigger. 
    /// Meant to be used as an NGUI event callback.
    /// </summary>
    public void DisablePanelCallback()
    {
        if (UITweener.current != null)
        {
            // Each current source that is set hides its own parent panel, so up to three panels
            // may close at once. A source with no UIPanel above it makes GetComponentInParent
            // return null and throws here.
            UITweener.current.GetComponentInParent<UIPanel>().gameObject.SetActive(false);
        }
        if (UIButton.current != null)
        {
            UIButton.current.GetComponentInParent<UIPanel>().gameObject.SetActive(false);
        }
        if (UIEventTrigger.current != null)
        {
            UIEventTrigger.current.GetComponentInParent<UIPanel>().gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns whether a panel is active or not. 
    /// </summary>
    /// <param name="panelName">Name of panel.</param>
    /// <returns>Returns <c>true</c> if panel is active; otherwise returns <c>false</c>.</returns>
    public bool IsPanelActive(string panelName)
    {
        return m_ActivePanels.Contains(panelName);
    }

    /// <summary>
    /// Gets all the panels in the current UI Scene. 
    /// </summary>
    /// <returns>An array of all the UIPanel in the UI Scene.</returns>
    public UIPanel[] GetAllPanels()
    {
        List<UIPanel> temp = new List<UIPanel>();
        temp.AddRange(m_PanelList.Values);
        return temp.ToArray();
    }

    /// <summary>
    /// Tries to grab a panel from the UI Scene. 
    /// </summary>
    /// <param name="panelName">Name of the Panel.</param>
    /// <returns>Panel being requested, if it exists; otherwise returns <see langword="null"/>.</returns>
    public virtual UIPanel GetPanel(string panelName)
    {
        if (m_PanelList.ContainsKey(panelName))
        {
            return m_PanelList[panelName];
        }
        
        return null;
    }

    /// <summary>
    /// Display or hide a panel, depending on <c>display</c>.
    /// </summary>
    /// <param name="panelName">Name of the panel to be displayed, hidden.</param>
    /// <param name="display">Boolean indicating whether to show (<c>true</c>) or hide (<c>false</c>).</param>
    /// <returns>Panel that was displayed, hidden</returns>
    public virtual UIPanel DisplayPanel(string panelName, bool display)
    {
        UIPanel panel = GetPanel(panelName);
        if (panel != null)
        {
            MoonBug.Log(string.Format("DisplayPanel {0}: {1}", panelName, display.ToString()), false); 
            panel.gameObject.SetActive(display);
            if (display)
            {
                // The guard keeps a name from being listed twice and keeps OnPanelEnabled from
                // firing again for a panel that is already shown. The event fires before the name
                // is added, so handlers calling IsPanelActive still see false.
                if (!m_ActivePanels.Contains(panelName))
                {
                    if (OnPanelEnabled != null)
                    {
                        OnPanelEnabled(panel);
                    }
                    m_ActivePanels.Add(panelName);
                }
            }
            else
            {
                // Hiding fires OnPanelDisabled even when the panel was not recorded as active.
                // Only showing is guarded against duplicates.
                if (OnPanelDisabled != null)
                {
                    OnPanelDisabled(panel);
                }
                m_ActivePanels.Remove(panelName);
            }
        }
        return panel;
    }

    /// <summary>
    /// Gets the panels currently active in the UI Scene. 
    /// </summary>
    /// <returns>A list of Panel Names.</returns>
    public List<string> GetActivePanels()
    {
        // This returns the live list, not a copy. Callers that change it change what IsPanelActive
        // and DisableAllPanels see.
        return m_ActivePanels;
    }

    /// <summary>
    /// Disables all panels in the UI Scene.
    /// </summary>
    public void DisableAllPanels()
    {
        // DisplayPanel(name, false) removes the name from m_ActivePanels, so taking index 0 each
        // time shrinks the list until the loop ends. Iterating the list with foreach would throw,
        // because the list changes while it is being read.
        while (m_ActivePanels.Count > 0)
        {
            DisplayPanel(m_ActivePanels[0], false);
        }
    }

    public virtual UISprite GetSprite(string spriteName)
    {
        if (m_SpriteList.ContainsKey(spriteName))
        {
            return m_SpriteList[spriteName];
        }
        
        return null;
    }

    public virtual UITexture GetTexture(string textureName)
    {
        if (m_TextureList.ContainsKey(textureName))
        {
            return m_TextureList[textureName];
        }

        return null;
    }

    public virtual UILabel GetLabel(string labelName)
    {
        if (m_LabelList.ContainsKey(labelName))
        {
            return m_LabelList[labelName];
        }

        return null;
    }

    public virtual UIButton GetButton(string buttonName)
    {
        if (m_ButtonList.ContainsKey(buttonName))
        {
            return m_ButtonList[buttonName];
        }

        return null;
    }

    public UIPanel GetTopPanel()
    {
        // Starting at Int32.MinValue lets a panel at any depth win. The strict > keeps the first
        // panel met at a tied depth, in dictionary order.
        int topDepth = Int32.MinValue;
        UIPanel topPanel = null;

        foreach (KeyValuePair<string, UIPanel> pair in m_PanelList)
        {
            // not inactive
            if (pair.Value.gameObject.activeInHierarchy)
            {
                // get first with highest depth ... not first created
                if (pair.Value.depth > topDepth)
                {
                    // toppanel must not be menu (its only the background)
                    if (pair.Value.name != "MenuPanel" &&
                        pair.Value.name != "JPPanel" && 
                        pair.Value.name != "MessageBoxPanel" && 
                        pair.Value.name != "ConfirmationBoxPanel" &&
                        !pair.Value.name.StartsWith("PopupPanel"))
                    {
                        topPanel = pair.Value;
                        topDepth = pair.Value.depth;
                    }
                }
            }
        }

        return topPanel;
    }


    /// <summary>
    /// Deactivates the gameobject and detaches it from its parent before destroying it,
    /// so NGUI does not keep drawing its widgets.
    /// </summary>
    public void DestroyItemNGUI(GameObject go)
    {
        // The object is deactivated and unparented first because Destroy only takes effect at the
        // end of the frame. Until then NGUI would still draw its widgets and count them under the
        // old parent.
        go.SetActive(false);

        Transform temp = go.GetComponent<Transform>();
        temp.parent = null;

        Destroy(go);
    }


    /// <summary>
    /// Deactivates the gameobject and detaches it from its parent before destroying it,
    /// so NGUI does not keep drawing its widgets.
    /// </summary>
    public void DestroyItemNGUI(Transform transform)
    {
        GameObject go = transform.gameObject;

        DestroyItemNGUI(go);
    }


    public UIAtlas FindSpriteAtlas(string _sprite)
    {
        UISpriteData data;

        for (int i = 0; i < m_AtlasList.Length; ++i)
        {
            // Atlases are searched in array order, and the first one holding the sprite name is
            // returned.
            data = m_AtlasList[i].GetSprite(_sprite);
            if (data != null)
            {
                return m_AtlasList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the sprite.
    /// <para/>
    /// will search for correct sprite in all the atlases in <see cref="UIBase{T}.m_AtlasList"/>.
    /// </summary>
    /// <param name="_sprite">string argument to match against all sprite names.</param>
    /// <returns><see langword="true"/> if change was necessary; otherwise, <see langword="false"/>.</returns>
    public bool SetSprite(UISprite _uisprite, string _sprite)
    {
        if(_uisprite == null)
        {
            Debug.LogError(string.Format("_uisprite is NULL. Cannot set _sprite: {0}", _sprite));
            return false;
        }

        UISpriteData data = null;
        
        // The sprite's current atlas is tried first, so the atlas is switched only when the name
        // is not in it.
        if(_uisprite.atlas != null)
        {
            data = _uisprite.atlas.GetSprite(_sprite);
        }

        if (data == null)
        {
            for (int i = 0; i < m_AtlasList.Length; ++i)
            {
                // A null entry is logged and skipped, but data keeps its null value from before,
                // so the search goes on to the next atlas.
                if(m_AtlasList[i] == null)
                {
                    Debug.LogError("m_AtlasList == NULL !!! index: " + i, base.gameObject);
                }
                else
                {
                    data = m_AtlasList[i].GetSprite(_sprite);
                }

                if (data != null)
                {
                    // The sprite is left untouched when it already shows this name from this
                    // atlas. This avoids a needless refresh and makes the method return false.
                    if (_uisprite.spriteName != _sprite || _uisprite.atlas != m_AtlasList[i])
                    {
                        _uisprite.atlas = m_AtlasList[i];
                        _uisprite.spriteName = _sprite;

                        return true;
                    }

                    return false;
                }
            }
        }
        else
        {
            // The name was found in the current atlas, so only the name is set. This path returns
            // false even if the name changed.
            _uisprite.spriteName = _sprite;
        }

        return false;
    }

    public override void Awake()
    {
        base.Awake();

        Initialize();
        // GUI.enabled = false turns off Unity's immediate-mode GUI controls. The NGUI panels set
        // up above are not affected.
        GUI.enabled = false;
    }

    private void Initialize()
    {
        m_PanelList = new Dictionary<string, UIPanel>();
        m_ActivePanels = new List<string>();
        // Panels are collected from the parent's whole subtree, inactive ones included, so screens
        // that are switched off in the scene can still be found and shown by name.
        UIPanel[] panels = transform.parent.GetComponentsInChildren<UIPanel>(true);
        UIPanel temp = null;
        for (int i = 0; i < panels.Length; ++i)
        {
            temp = panels[i];
            // Panels tagged "InactivePanel" are left out of the lookup, so GetPanel returns null
            // for them and DisplayPanel does nothing with them.
            if(temp.gameObject.tag != "InactivePanel")
            { 
                // Names are the dictionary keys, so the first panel met with a given name wins. A
                // later panel with the same name on another GameObject is only logged and can
                // never be reached by name.
                if (!m_PanelList.ContainsKey(temp.name))
                {
                    m_PanelList.Add(temp.name, temp);
                    // This runs only for panels that were added. A panel with a duplicate name
                    // keeps whatever active state the scene gave it.
                    if (DisablePanelsOnInit)
                    {
                        temp.gameObject.SetActive(false);
                    }
                }
                else if (temp.gameObject != m_PanelList[temp.name].gameObject) //PANEL ALREADY IN DICTIONARY ... SHOW ERROR
                {
                    Debug.LogError(string.Format("Duplicate UIPanel {0}.  \n{1} Is not the same as {2}",
                        temp.name, Generic.GameObjectPath(m_PanelList[temp.name].gameObject),
                        Generic.GameObjectPath(temp.gameObject)),
                        temp);
                }
            }
        }

        m_SpriteList = GetWidgetDictionary<UISprite>();
        m_TextureList = GetWidgetDictionary<UITexture>();
        m_LabelList = GetWidgetDictionary<UILabel>();
        m_ButtonList = GetWidgetDictionary<UIButton>();
    }

    private Dictionary<string,T2> GetWidgetDictionary<T2>() where T2 : Component
    {
        Dictionary<string, T2> newDictionary = new Dictionary<string, T2>();

        T2[] list = transform.parent.GetComponentsInChildren<T2>(true);

        if(list!=null)
            for (int i = 0; i < list.Length; i++)
            {
                // Widgets whose names begin with Locations.IGNORE_PREFIX are left out of the lookup.
                if (list[i].name.StartsWith(Locations.IGNORE_PREFIX))
                    continue;
                
                // The first widget with a given name wins, as with panels. A repeat on another
                // GameObject is logged, and a repeat on the same GameObject is silently ignored.
                if(!newDictionary.ContainsKey(list[i].name))
                {
                    newDictionary.Add(list[i].name, list[i]);
                }
                // if we already have the widget, make sure it is not the same, and log an error
                else if (list[i].gameObject != newDictionary[list[i].name].gameObject)
                {
                    Debug.LogError(string.Format("Duplicate {0}.  \n{1} Is not the same as {2}", 
                        list.GetType().ToString(), Generic.GameObjectPath(list[i].gameObject), 
                        Generic.GameObjectPath(newDictionary[list[i].name].gameObject)));
                }
            }

        return newDictionary;
    }
}
