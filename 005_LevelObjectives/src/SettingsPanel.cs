/*
 * Holds inspector-assigned references to a settings row's widgets, in three groups: a main label,
 * icon and background; a toggle container, button and slider tween; and a button with alpha
 * widget, tick, background and label. Other code reads these references through properties to fill
 * in or restyle the row.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
    [SerializeField]
    [Header("-Main-")]
    private UILabel m_MainName;

    [SerializeField]
    private UISprite m_MainIcon;

    [SerializeField]
    private UISprite m_MainBackground;

    /// <summary>
    /// The Header attributes only group the fields in the inspector and do nothing at runtime.
    /// </summary>
    [SerializeField]
    [Header("-Toggle-")]
    private GameObject m_ToggleContainer;

    [SerializeField]
    private UIButton m_ToggleButton;

    [SerializeField]
    private TweenSlider m_ToggleSlider;

    [Header("-Button-")]
    [SerializeField]
    private UIButton m_ButtonMain;

    [SerializeField]
    private UIWidget m_ButtonAlpha;

    [SerializeField]
    private GameObject m_ButtonTick;

    [SerializeField]
    private UISprite m_ButtonBackground;

    [SerializeField]
    private UILabel m_ButtonLabel;

    /// <summary>
    /// Each property reads or writes its serialized field directly; a setter only swaps the stored
    /// reference and leaves the scene objects as they are.
    /// </summary>
    public UILabel mainName { get { return m_MainName; } set { m_MainName = value; } }
    public UISprite mainIcon { get { return m_MainIcon; } set { m_MainIcon = value; } }
    public UISprite mainBackground { get { return m_MainBackground; } set { m_MainBackground = value; } }
    public GameObject toggleContainer { get { return m_ToggleContainer; } set { m_ToggleContainer = value; } }
    public UIButton toggleButton { get { return m_ToggleButton; } set { m_ToggleButton = value; } }
    public TweenSlider toggleSlider { get { return m_ToggleSlider; } set { m_ToggleSlider = value; } }
    public UIButton buttonMain { get { return m_ButtonMain; } set { m_ButtonMain = value; } }
    public UIWidget buttonAlpha { get { return m_ButtonAlpha; } set { m_ButtonAlpha = value; } }
    public GameObject buttonTick { get { return m_ButtonTick; } set { m_ButtonTick = value; } }
    public UISprite buttonBackground { get { return m_ButtonBackground; } set { m_ButtonBackground = value; } }
    public UILabel buttonLabel { get { return m_ButtonLabel; } set { m_ButtonLabel = value; } }

}
