using UnityEngine;

/// <summary>
/// Attaching this script to a widget will will make it possible to use it to display localized text or images.
/// All you have to do is specify the key (text) or the name of the sprite (textures) to use, instead of the actual value.
/// If you have more than one language to work with, make sure to add new localizations to the Localization list you can access
/// by selecting the "NGUI" -> "Open" -> "Localization" menu option. There is no need to set or initialize anything from
/// code, these scripts work by themselves.
/// </summary>
[AddComponentMenu("NGUI/UI/Localize")]
[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class UILocalize : MonoBehaviour
{
    /// <summary>
    /// Localization key.
    /// </summary>

    public string key;

    bool mStarted = false;

    /// <summary>
    /// Set the label to the specified text.
    /// </summary>

    public string value
    {
        set
        {
            // Empty results are ignored, so a missing translation leaves the current text or
            // sprite as it is.
            if (!string.IsNullOrEmpty(value))
            {
                UIWidget w = GetComponent<UIWidget>();
                UILabel lbl = w as UILabel;
                UISprite sp = w as UISprite;

                // If this is a label used by input, we should localize its default value instead
                if (lbl != null)
                {
                    UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
                    // For an input's own label, the placeholder is localised so text the user
                    // typed is not overwritten.
                    if (input != null && input.label == lbl) input.defaultText = value;
                    else lbl.text = value;
                }
                else if (sp != null)
                {
                    UIButton btn = NGUITools.FindInParents<UIButton>(sp.gameObject);
                    // Keeps the button's normal sprite in step so hover or press states do not
                    // revert to the old sprite.
                    if (btn != null && btn.tweenTarget == sp.gameObject) btn.normalSprite = value;
                    sp.spriteName = value;
                    sp.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Localize the widget on enable, but only if it has already started.
    /// </summary>

    void OnEnable() { if (mStarted) OnLocalize(); }

    /// <summary>
    /// Localize the widget on start.
    /// </summary>

    void Start()
    {
		Bread.Toast();
        mStarted = true;
        OnLocalize();
    }

    /// <summary>
    /// This function is called by the Localization manager via a broadcast SendMessage.
    /// </summary>

    void OnLocalize()
    {
        // If no localization key has been specified, use the label's text as the key
        if (string.IsNullOrEmpty(key))
        {
            UILabel lbl = GetComponent<UILabel>();
            // The label text becomes the key the first time, and stays the key after the text is
            // replaced with its translation.
            if (lbl != null) key = lbl.text;
        }

        // If we still don't have a key, leave the value as blank
        if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
    }
}
