/*
 * Shows an integer setting from the User singleton, read under the subclass's CurrencyKey, with
 * thousands separators. It polls every frame and rewrites the label only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UIPrefsNumberDisplay : MonoBehaviour
{
    [SerializeField] UILabel m_ValueLabel;
    /// <summary>
    /// Starts at -1 so the first read of any other value writes the label.
    /// </summary>
    protected int m_CachedValue = -1;

    protected abstract string CurrencyKey { get; }

    protected int GetCurrencyValue()
    {
        int num = 0;
        if (SingletonMonoBehaviour<User>.Instance != null)
        {
            SingletonMonoBehaviour<User>.Instance.GetSetting(CurrencyKey, out num);
        }
        return num;
    }

    protected virtual void UpdateValue(bool force = false)
    {
        int value = GetCurrencyValue();
        if (value == m_CachedValue) return;
        m_CachedValue = value;
        m_ValueLabel.text = GetCurrencyValue().ToString("#,0");
    }

    void OnEnable()
    {
        UpdateValue(true);
    }

    void Update()
    {
        UpdateValue();
    }
}
