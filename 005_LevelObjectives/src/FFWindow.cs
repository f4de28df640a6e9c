/*
 * Lends this object a pooled UI window and drives it. On enable it takes a window root from the
 * window manager by name and puts it on a layer. It then sizes the root and its collider, colours
 * the background and any listed sprites, and switches listed child objects on or off. On disable
 * it gives the root back to the pool. While playing, OpenWindow and CloseWindow start timed fades
 * and slides that LateUpdate advances each frame with unscaled time, moving this transform between
 * m_StartPosition and a recorded rest position. The borrowed window's WindowTransform follows this
 * transform every LateUpdate, in the editor too.
 */
using System.Collections.Generic;
using UnityEngine;

/// <description>
/// Window.
/// </summary>
[ExecuteInEditMode]
public class FFWindow : MonoBehaviour {
	public string		m_WindowName;
	public bool			m_Fullscreen;
	public bool			m_TintBackground;
	public bool			m_BlurBackground;
	public Color		m_Colour = Color.white;
	public Color		m_TintBackgroundColor = Color.black;
	/// <summary>
	/// Size in UI units applied to the window widget and its collider; UpdateWindow overwrites it
	/// when m_Fullscreen is set.
	/// </summary>
	public int			m_Width;
	public int			m_Height;
	/// <summary>
	/// Added to the computed fullscreen width and height, so they have no effect unless
	/// m_Fullscreen is set.
	/// </summary>
	public int			m_FullScreenPaddingX;
	public int			m_FullScreenPaddingY;
	public int			m_Depth;
	public bool			m_UIForegroundLayer;
	/// <summary>
	/// Matched by index to the pool's m_GameObjects paths; entry i sets the active state of the
	/// child found at path i.
	/// </summary>
	public List<ToggleObject> m_ToggleObjects;
	/// <summary>
	/// Matched by index to the pool's m_SpriteObjects paths; entry i colours the UISprite found at
	/// path i.
	/// </summary>
	public List<SptireObject> m_SpriteObjects;
	public bool			m_Animate;
	/// <summary>
	/// Length in seconds of one open or close animation; LateUpdate also divides by it to get
	/// progress.
	/// </summary>
	public float		m_Time = 0.5f;
    /// <summary>
    /// With m_Animate set, RefreshWindow only moves the window to m_StartPosition and leaves the
    /// opening to an explicit OpenWindow call.
    /// </summary>
    public bool         m_Manual;
    /// <summary>
    /// When set, UpdateWindow also resizes a UIWidget on this object to the window size.
    /// </summary>
    public bool m_UpdateWidget;
    /// <summary>
    /// Local position of the closed window; animations interpolate between this and
    /// m_InternalStartPosition.
    /// </summary>
    public Vector3 m_StartPosition = Vector3.zero;

    [SerializeField]
	[HideInInspector]
	Transform			m_Transform;
	[HideInInspector]
	[SerializeField]
	Transform			m_WindowRootTransform;
	[SerializeField]
	[HideInInspector]
	Transform			m_WindowTransform;

	/// <summary>
	/// Once true, ResetToStart stops recording the rest position, so a later reset does not capture
	/// m_StartPosition as the rest position.
	/// </summary>
	bool				IsInternalChange;
	/// <summary>
	/// Seconds left in the running animation; any positive value means IsAnimating.
	/// </summary>
	float				m_InternalTime;
	Vector3				m_InternalStartPosition;
	/// <summary>
	/// The running animation and the last finished one; OpenWindow and CloseWindow use the last one
	/// to skip repeating a transition that already completed.
	/// </summary>
	States 				m_InternalState = States.None;
	States				m_InternalLastState;
	int					m_ForegroundFocus;
	UIWidget			m_Widget;
    /// <summary>
    /// Panel name that LateUpdate passes to DisplayPanel(name, false) when the close animation
    /// ends; empty means none.
    /// </summary>
    string m_closeAfterAnimation = string.Empty;

    enum States {
        None,
        OpenWindow,
        CloseWindow
    }

    [System.Serializable]
	public class ToggleObject {
		public bool		m_Toggle;
	}

	[System.Serializable]
	public class SptireObject {
		public Color	m_Color;
	}

	#region PublicProperties
    /// <summary>
    /// Setting either size re-runs the layout at once; in fullscreen mode UpdateWindow replaces the
    /// assigned value.
    /// </summary>
    public int Width {
        get { return m_Width; }
        set {
            m_Width = value;
            UpdateWindow();
        }
    }

    public int Height{
        get { return m_Height; }
        set {
            m_Height = value;
            UpdateWindow();
        }
    }

	public	bool IsAnimating
	{
		// Stays false once an animation ends, because LateUpdate stops at zero or below.
		get { return m_InternalTime > 0.0f; }
	}
	#endregion

	#region UnityFunctions

	void Awake() {
		// The layer choice follows the flag: setting m_UIForegroundLayer puts the popped
		// window on "MenuForeground", otherwise on "MenuBackground".
		m_ForegroundFocus = LayerMask.NameToLayer(m_UIForegroundLayer ? "MenuForeground" : "MenuBackground");
	}

	void OnEnable() {
		RefreshWindow();
	}

    /// <summary>
    /// Every enable borrows a fresh root, so all visual settings are reapplied here rather than
    /// once.
    /// </summary>
    public void RefreshWindow() {
        m_Transform = transform;

        // pop new window if there
        m_WindowRootTransform = SingletonMonoBehaviour<FFWindowManager>.EditorInstance.PopWindow(m_WindowName, m_Transform);
        // An empty or unknown pool makes PopWindow return null, and the window then stays without
        // a root.
        if(m_WindowRootTransform != null) {
            // Applies the layer chosen in Awake to the whole borrowed hierarchy.
            Generic.ForceLayer(m_WindowRootTransform.gameObject, m_ForegroundFocus);
            m_WindowRootTransform.GetComponent<UIPanel>().depth = m_Depth;
            // Each pooled root needs the children "Widget", "TintBackground", "BlurBackground" and
            // "WindowTransform" under these exact names.
            m_Widget = m_WindowRootTransform.Find("Widget").GetComponent<UIWidget>();
            m_WindowRootTransform.Find("TintBackground").gameObject.SetActive(m_TintBackground);
            DisplayBackgroundTint(m_TintBackgroundColor);
            m_WindowRootTransform.Find("BlurBackground").gameObject.SetActive(m_BlurBackground);
            m_WindowTransform = m_WindowRootTransform.Find("WindowTransform");
            UpdateWindow();
            DisplayBackground();
            DisplayToggleObjects();
            DisplaySpriteObjects();
            // Clears any animation left over from when the root was pooled.
            m_InternalState = States.None;
            // animate windows
            if (Application.isPlaying) {
                if (m_Animate) {
                    // ResetToStart marks the last state as closed, so the OpenWindow below is not
                    // skipped by its already-open guard when the window is re-enabled.
                    ResetToStart();
                    if(!m_Manual) {
                        OpenWindow();
                    }
                }
                else {
                    // A window that does not animate is shown fully opaque at once.
                    m_Widget.alpha = 1.0f;
                }
            }
            // make window visible
            m_WindowRootTransform.gameObject.SetActive(true);
            // Set even when nothing animated. A later ResetToStart then keeps
            // m_InternalStartPosition at whatever it already held and does not record it again.
            IsInternalChange = true;
        }
    }

    /// <summary>
    /// Buttons under active toggle children get one click handler that hides the menu of the
    /// nearest UIScreenBase above this object.
    /// </summary>
    void DisplayToggleObjects() {
        if (m_ToggleObjects != null && m_ToggleObjects.Count > 0) {
            FFWindowManager.WindowSettings pool = GetSettingFromPool;
            if (pool != null) {
                GameObject obj = null;
                for (int i = 0; i < m_ToggleObjects.Count; ++i) {
                    obj = pool.FindGameObject(m_WindowRootTransform, i);
                    if (obj != null) {
                        obj.SetActive(m_ToggleObjects[i].m_Toggle);
                        if (obj.activeSelf) {
                            var button = obj.GetComponentInChildren<UIButton>();
                            if (button != null) {
                                // Looked up now and captured by the handler, so the click hides
                                // whichever screen was the parent at refresh time.
                                var currentScreen = GetComponentInParent<UIScreenBase>();
                                // Cleared first so repeated refreshes of a reused root do not
                                // stack handlers.
                                button.onClick.Clear();
                                button.onClick.Add(new EventDelegate(delegate () {
                                    currentScreen.HideMenu();
                                }));
                            }
                        }
                    }
                }
            }
        }
    }

    void DisplaySpriteObjects() {
        FFWindowManager.WindowSettings pool = GetSettingFromPool;
        if (pool != null && m_SpriteObjects != null && m_SpriteObjects.Count > 0) {
            UISprite sprite = null;
            for (int i = 0; i < m_SpriteObjects.Count; ++i) {
                // Indices past the pool's sprite table, or paths that are not found, give null and
                // are skipped.
                sprite = pool.FindSpriteObject(m_WindowRootTransform, i);
                if (sprite != null) {
                    sprite.color = m_SpriteObjects[i].m_Color;
                }
            }
        }
    }

    /// <summary>
    /// Searches the manager's pools linearly for the one whose root name equals m_WindowName and
    /// returns null if none matches. Unlike PopWindow, it does not replace an empty name with the
    /// default pool.
    /// </summary>
    FFWindowManager.WindowSettings GetSettingFromPool {
        get {
            for (int i = 0; i < SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowPools.Length; ++i) {
                if (SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowPools[i].m_PoolRoot != null && SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowPools[i].m_PoolRoot.name == m_WindowName) {
                    return SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowPools[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The rest position is recorded only on the first reset. Every reset then snaps to
    /// m_StartPosition and marks the window as last closed.
    /// </summary>
    public void ResetToStart() {
        if (m_Animate) {
            if (!IsInternalChange) {
                m_InternalStartPosition = m_Transform.localPosition;
            }
            m_Transform.localPosition = m_StartPosition;
            m_InternalLastState = States.CloseWindow;
            IsInternalChange = true;
        }
    }

    public void SetupCloseButton() {

    }

    /// <summary>
    /// A sprite background only gets the colour. Otherwise a UITexture is expected: its UV offset
    /// is random in steps of 1/1024, and its UV size is the window size over the texture size. For
    /// example, a width of 512 on a 256-pixel texture gives uv.width 2, spanning two texture
    /// widths.
    /// </summary>
    void DisplayBackground() {
        Transform trans = m_WindowRootTransform.Find("Background");
        if(trans != null) {
            UISprite sprite = trans.GetComponent<UISprite>();
            if (sprite != null) {
                sprite.color = m_Colour;
            }
            else {
                UITexture texture = trans.GetComponent<UITexture>();
                Rect uv = texture.uvRect;
                uv.x = (float)Random.Range(0, 1024) / 1024.0f;
                uv.y = (float)Random.Range(0, 1024) / 1024.0f;
                uv.width = (float)m_Width / texture.mainTexture.width;
                uv.height = (float)m_Height / texture.mainTexture.height;
                texture.uvRect = uv;
                texture.color = m_Colour;
            }
        }
    }

	/// <summary>
	/// The colour is applied only when the TintBackground child has a UISprite.
	/// </summary>
	void DisplayBackgroundTint(Color color) {
		Transform trans = m_WindowRootTransform.Find("TintBackground");
		if(trans != null) {
			UISprite sprite = trans.GetComponent<UISprite>();
			if(sprite != null) {
				sprite.color = color;
			}
		}
	}

    void OnDisable() {
		DisableWindow();
	}

	/// <summary>
	/// Hands the root back to its pool, which deactivates it. Dropping the references stops
	/// UpdateWindow and LateUpdate from touching it afterwards.
	/// </summary>
	public void DisableWindow() {
		if(m_WindowRootTransform != null) {
			SingletonMonoBehaviour<FFWindowManager>.Instance.PushWindow(m_WindowName, m_WindowRootTransform);
			m_WindowRootTransform = null;
			m_WindowTransform = null;
		}
	}

	/// <summary>
	/// When idle, runs a full m_Time unless the last finished transition was already an open.
	/// During a running animation, the remaining time becomes m_Time minus the time left. For
	/// example, with m_Time 0.5 and 0.2 left of a close, the open gets 0.3 left, so t restarts at
	/// 0.4 and the alpha stays at 0.4 with no jump.
	/// </summary>
	public void OpenWindow() {
		if (m_InternalState == States.None) {
			if (m_InternalLastState == States.OpenWindow) {
				return;
			}
			m_InternalTime = m_Time;
		}
		else {
			m_InternalTime = m_Time - m_InternalTime;
		}
		m_InternalState = States.OpenWindow;
        // play audio
        SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowAudioIn.PlayClip();
	}

	public void CloseWindow(string nextWindow) {
		// Stored before the guard, so even a skipped call replaces the pending panel name.
		m_closeAfterAnimation = nextWindow;
		if (m_InternalState == States.None) {
			if (m_InternalLastState == States.CloseWindow) {
				return;
			}
			m_InternalTime = m_Time;
		}
		else {
			m_InternalTime = m_Time - m_InternalTime;
		}
		m_InternalState = States.CloseWindow;
        // play audio
        SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowAudioOut.PlayClip();
    }
	#endregion

	#region Functions
	/// <summary>
	/// In fullscreen the height is fixed at 800 units plus padding and the width follows the screen
	/// aspect: on a 1920x1080 screen, 800/1080*1920 rounds to 1422, plus padding.
	/// </summary>
	void UpdateWindow() {
		if(m_WindowRootTransform != null) {
            // lock position
            m_WindowRootTransform.position = Vector3.zero;
            // orient window root transform
            m_WindowTransform.position = m_Transform.position;
            m_WindowTransform.rotation = m_Transform.rotation;
            UIWidget widget = m_WindowTransform.GetComponent<UIWidget>();
            if(m_Fullscreen) {
                m_Width = Mathf.RoundToInt(800f / NGUITools.screenSize.y * NGUITools.screenSize.x) + m_FullScreenPaddingX;
                widget.width = m_Width;
                m_Height =  800 + m_FullScreenPaddingY;
                widget.height = m_Height;
            }
            else {
                widget.width = m_Width;
                widget.height = m_Height;
            }
            // The collider on WindowTransform is always resized to the widget's final size, so its
            // hit area matches the window.
            BoxCollider2D col2D = m_WindowTransform.GetComponent<BoxCollider2D>();
            Vector2 size = Vector2.zero;
            size.x = widget.width;
            size.y = widget.height;
            col2D.size = size;
            if(m_UpdateWidget) {
                widget = GetComponent<UIWidget>();
                if(widget != null) {
                    widget.width = m_Width;
                    widget.height = m_Height;
                }
            }
			DisplayBackground();
		}
	}

	/// <summary>
	/// Progress t runs from 0 to 1 as the time drains. For example, with m_Time 0.5 and 0.125 left,
	/// t is 0.75. Alpha changes linearly, while position follows the manager's curve evaluated at
	/// t.
	/// </summary>
	void LateUpdate() {
		if (Application.isPlaying) {
			switch (m_InternalState) {
				case States.OpenWindow: {
					m_InternalTime -= Time.unscaledDeltaTime;
					float	t = 1.0f - (m_InternalTime * (1.0f / m_Time));
                    if (m_Widget != null) {
                        m_Widget.alpha = Mathf.Lerp(0.0f, 1.0f, t);
                    }
					m_Transform.localPosition = Vector3.Lerp(m_StartPosition, m_InternalStartPosition, SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowMovemnt_In.Evaluate(t));

					if (m_InternalTime <= 0.0f) {
						// Snaps to the exact end position because the last frame may overshoot
						// below zero time.
						m_Transform.localPosition = m_InternalStartPosition;
						m_InternalLastState = m_InternalState;
						m_InternalState = States.None;
                        if (m_Widget != null) {
                            m_Widget.alpha = 1.0f;
                        }
                    }
				}
				break;

				case States.CloseWindow: {
					m_InternalTime -= Time.unscaledDeltaTime;
					float	t = 1.0f - (m_InternalTime * (1.0f / m_Time));
                    if (m_Widget != null) {
                        m_Widget.alpha = Mathf.Lerp(1.0f, 0.0f, t);
                    }
					m_Transform.localPosition = Vector3.Lerp(m_InternalStartPosition, m_StartPosition, SingletonMonoBehaviour<FFWindowManager>.Instance.m_WindowMovemnt_In.Evaluate(t));

					if (m_InternalTime <= 0.0f) {
						m_Transform.localPosition = m_StartPosition;
						m_InternalLastState = m_InternalState;
						m_InternalState = States.None;
                        // Only after the close animation finishes is the stored panel passed to
                        // DisplayPanel.
                        if (!string.IsNullOrEmpty(m_closeAfterAnimation)) {
                            SingletonMonoBehaviour<UI>.Instance.DisplayPanel(m_closeAfterAnimation, false);
                        }
                        if (m_Widget != null) {
                            m_Widget.alpha = 0.0f;
                        }
                    }
				}
				break;
			}
		}
        // Runs outside the play check, so in the editor the borrowed window also follows this
        // object.
        if(m_WindowTransform != null) {
            m_WindowTransform.position = m_Transform.position;
        }
	}

    /// <summary>
    /// Temporary override; ResetTintBackgroundColor restores the configured m_TintBackgroundColor.
    /// </summary>
    public void SetTintBackgroundColor(Color color) {
        DisplayBackgroundTint(color);
    }

    public void ResetTintBackgroundColor() {
        DisplayBackgroundTint(m_TintBackgroundColor);
    }

    #endregion
}
