using System;
using UnityEngine;

public class UILocalisation : MonoBehaviour
{
	// this can be used for instanced that don't support localisation but we want to ignore so we dont edit them wrongly(rather than a multitude of if statements)
	public bool m_notLocalised = false;

	private UILabel m_Label;

	public string m_Id = string.Empty;

	// only used when there are several styles of a UILabel for example 
	public int m_StyleIndex = -1;

    private int m_originalFontSize = 0;

    /// <summary>
    /// Awake
    /// </summary>
    public virtual void Awake()
	{
		// Fetches the label before the font swap; without a UILabel, nothing else happens.
		UpdateLabel();

        // only localise if we aren't dealing with a unique font that shouldn't be replaced 
        if (m_Label != null && SingletonMonoBehaviour<LocalisationManager>.Instance && Array.IndexOf(SingletonMonoBehaviour<LocalisationManager>.Instance.doNotOverride, m_Label.bitmapFont) == -1)
        {
            m_Label.bitmapFont = SingletonMonoBehaviour<LocalisationManager>.Instance.referenceFont;
            // Records the size the label was authored at, which is the key used to look up the
            // scaled size.
            m_originalFontSize = m_Label.fontSize;
            AutomaticFontSizing();
        }
	}

    /// <summary>
    /// Compare the current font size to the localisation manager's list of font sizes to find a matching font size for the reference font. If it is found, the
    /// font size is changed to this font size. Otherwise, nothing is changed.
    /// </summary>
    private void AutomaticFontSizing()
    {
        if (SingletonMonoBehaviour<LocalisationManager>.Instance != null)
        {
            int scaledFontSize = SingletonMonoBehaviour<LocalisationManager>.Instance.GetScaledFontSize(m_originalFontSize);

            // A scaled size of 0 means no match, so the authored size is kept.
            if (m_Label.fontSize != scaledFontSize && scaledFontSize != 0)
            {
                m_Label.fontSize = scaledFontSize;
            }
        }
    }

    /// <summary>
    /// SetID
    /// </summary>
    /// <param name="id"></param>
    public virtual void SetID(string id)
	{
		UpdateLabel();

		m_Id = id;

		if (m_Label != null && SingletonMonoBehaviour<LocalisationManager>.Instance != null)
		{
			// finds the localised text from the manager using the id
			m_Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisationComponent(id);
		}
	}

	void OnEnable()
	{
		// m_notLocalised keeps the authored text, but the style is still applied.
		if(!m_notLocalised)
			SetID(m_Id);

		ApplyStyle();
	}

	public void ApplyStyle()
	{
		if (m_StyleIndex >= 0 && SingletonMonoBehaviour<UIStyleManager>.Instance != null)
		{
			FindLabel();
			if (m_Label != null)
			{
				// m_StyleIndex must be within the style list, or this throws.
				UIStyleManager.UILabelStyleSettings labelSettings = SingletonMonoBehaviour<UIStyleManager>.Instance.m_LabelStylesList[m_StyleIndex];
				SingletonMonoBehaviour<UIStyleManager>.Instance.ApplyStyle(labelSettings, m_Label);
			}
		}
	}

	private void FindLabel()
	{
		if (m_Label == null)
		{
			m_Label = this.GetComponent<UILabel>();
		}
	}

	private void UpdateLabel()
	{
		// load the Label component
		if (m_Label == null)
		{
			m_Label = this.GetComponent<UILabel>();
		}
	}


    #region EDITOR FUNCTIONS

    /// <summary>
    /// Only to be used within the editor. DO NOT USE IN GAME.
    /// </summary>
    [ContextMenu("Update Label Text")]
    private void EditorUpdateLabelText()
    {
        UpdateLabel();

        if (m_Label != null)
        {
            // Uses EditorInstance because no runtime manager instance exists outside play mode.
            m_Label.text = SingletonMonoBehaviour<LocalisationManager>.EditorInstance.GetLocalisation(m_Id);
        }
    }
    #endregion
}
