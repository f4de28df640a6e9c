/*
 * Drives the pack-opening effects every frame. For the shockwave, sparks, glow and lightning
 * effects, it scrolls the material's _MainTex offset by the driver transform's local y times 100.
 * It also switches an effect object on only while its indicator transform sits at local y 0.01.
 * Glow has no indicator, so it is only scrolled. TriggerFlipSound plays the flip sound for a card
 * only when that card is active in the hierarchy.
 */
using UnityEngine;

public class CardPack : MonoBehaviour {

    #region Audio
    [HeaderAttribute("Audio")]

    [SerializeField]
    FFPooledAudio.FFSoundMarker m_FlipSound;

    [SerializeField]
    GameObject[] m_Cards;
    #endregion

    #region Shockwave
    [HeaderAttribute("ShockWave")]
    public Transform m_ShockWave_T;
    public Transform m_ShockWave_IO;
    public Transform m_ShockWave_Obj;
    public Material m_ShockWave_M;
    public string m_ShockWave_Axis;
    #endregion

    #region Sparks
    [HeaderAttribute("Sparks")]
    public Transform m_Sparks_T;
    public Transform m_Sparks_IO;
    public Transform m_Sparks_Obj;
    public Material m_Sparks_M;
    public string m_Sparks_Axis;
    #endregion

    #region Glow
    [HeaderAttribute("Glow")]
    public Transform m_Glow_T;
    public Material m_Glow_M;
    public string m_Glow_Axis;
    #endregion

    #region Lightning
    [HeaderAttribute("Lightning")]
    public Transform m_Lightning_T;
    public Transform m_Lightning_IO;
    public Transform m_Lightning_Obj;
    public Material m_Lightning_M;
    public string m_Lightning_Axis;
    #endregion


    /// <summary>
    /// The axis is compared with m_ShockWave_Axis, not with the caller's own axis string. A match
    /// writes the scaled value to x, and anything else writes it to y. For example, local y 0.25
    /// gives an offset of 25.
    /// </summary>
    private Vector2 GetOffset(string axis, Transform t) {
        Vector2 offset = new Vector2(0, 0);
        if (m_ShockWave_Axis.Equals(axis)) {
            Vector3 temp = t.localPosition;
            {
                offset.x = temp.y * 100;
            }
        }
        else {
            offset.y = t.localPosition.y * 100;
        }
        return offset;
    }

    private void ToggleObject(Transform in_t, Transform in_obj) {
        if (in_t != null) {
            // Mathf.Approximately allows only a tiny tolerance, so the object shows just at 0.01.
            // in_obj must be set whenever in_t is.
            if (Mathf.Approximately(in_t.localPosition.y, 0.01f)) {
                in_obj.gameObject.SetActive(true);
            }
            else {
                in_obj.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Every material, every driver transform and m_ShockWave_Axis must be assigned, or this throws
    /// each frame. Indicator transforms may be left null to skip toggling.
    /// </summary>
    private void Update() {
        m_ShockWave_M.SetTextureOffset("_MainTex", GetOffset(m_ShockWave_Axis, m_ShockWave_T));
        ToggleObject(m_ShockWave_IO, m_ShockWave_Obj);

        m_Sparks_M.SetTextureOffset("_MainTex", GetOffset(m_Sparks_Axis, m_Sparks_T));
        ToggleObject(m_Sparks_IO, m_Sparks_Obj);

        m_Glow_M.SetTextureOffset("_MainTex", GetOffset(m_Glow_Axis, m_Glow_T));

        m_Lightning_M.SetTextureOffset("_MainTex", GetOffset(m_Lightning_Axis, m_Lightning_T));
        ToggleObject(m_Lightning_IO, m_Lightning_Obj);
    }

    /// <summary>
    /// The index must lie within m_Cards, or this throws.
    /// </summary>
    public void TriggerFlipSound(int index) {
        if (m_Cards[index].activeInHierarchy) {
            m_FlipSound.Play();
        }
    }
}
