using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class UIStyleManager : SingletonMonoBehaviour<UIStyleManager>
{
    [System.Serializable]
    public class UILabelStyleSettings
    {
        public string m_StyleName = string.Empty;
        public Color m_GradientTop = Color.white;
        public Color m_GradientBottom = Color.white;
        public bool m_Gradient;
        public Color m_Tint = Color.white;

        public Color m_EffectColor = Color.white;
        public UILabel.Effect m_effectStyle;
    }

    public List<UILabelStyleSettings> m_LabelStylesList;    
    public bool m_Debug;

    /// <summary>
    /// Tolerance is in 0–255 units. CheckColour converts it to the 0–1 colour range, so the default
    /// of 5 means each channel must differ by less than about 0.0196.
    /// </summary>
    [SerializeField]
    [Range(0, 255)]
    private int m_Tolerance = 5;

    
    /// <summary>
    /// Index 0 is always "None", followed by the names in list order, e.g. two styles give
    /// {"None","Style_1","Style_2"}. ApplyStyle(int) indexes m_LabelStylesList directly, with no
    /// such offset.
    /// </summary>
    public string[] StyleList
    {
        get
        {
            List<string> label_names = new List<string>();
            label_names.Add("None");
            for (int li = 0; li < m_LabelStylesList.Count; li++)
            {
                label_names.Add(m_LabelStylesList[li].m_StyleName);
            }

            return label_names.ToArray();
        }
    }    

    public void CreateStyle(UILabel label)
    {
        UILabelStyleSettings new_style = new UILabelStyleSettings();
        // The name comes from the current count, so with three entries the new one is "Style_4". A
        // name can repeat an existing one if entries were removed earlier.
        new_style.m_StyleName = "Style_" + (m_LabelStylesList.Count + 1);
        new_style.m_GradientTop = label.gradientTop;
        new_style.m_GradientBottom = label.gradientBottom;

        new_style.m_Gradient = label.applyGradient;
        new_style.m_Tint = label.color;

        new_style.m_EffectColor = label.effectColor;
        new_style.m_effectStyle = label.effectStyle;

        // This duplicate test is exact, not tolerance-based. On a match nothing is added.
        if (CheckStyle(new_style))
        {
            Debug.Log("Similar Style already exits. Not adding to style list.");
            return;
        }

        AddStyle(new_style);

        Debug.Log("Style Added Successfully");
    }

    /// <summary>
    /// The new style's m_Gradient alone picks the branch. With a gradient, the gradient colours and
    /// effect are compared and tint is ignored. Without one, tint and effect are compared and
    /// gradient colours are ignored. It returns true at the first match and false for an empty
    /// list.
    /// </summary>
    public bool CheckStyle(UILabelStyleSettings new_style)
    {
        foreach (UILabelStyleSettings existing in m_LabelStylesList)
        {
            if (new_style.m_Gradient)
            {
                if (new_style.m_GradientTop == existing.m_GradientTop &&
                    new_style.m_GradientBottom == existing.m_GradientBottom &&
                    new_style.m_effectStyle == existing.m_effectStyle &&
                    new_style.m_EffectColor == existing.m_EffectColor)
                {
                    Debug.LogError("Similar style already exits. Style name : " + existing.m_StyleName);
                    return true;
                }
            }
            else
            {
                if (new_style.m_Tint == existing.m_Tint &&
                    new_style.m_effectStyle == existing.m_effectStyle &&
                    new_style.m_EffectColor == existing.m_EffectColor)
                {
                    Debug.LogError("Similar style already exits. Style name : " + existing.m_StyleName);
                    return true;
                }
            }
        }

        return false;
    }

    public void CheckSimilarStyles()
    {
        // Every entry is also compared with itself. That match is logged but kept because the
        // names are equal, while a match under a different name is removed. The gradient branch
        // applies the tolerance to all three colours; the other branch compares tint exactly.
        for (int si = 0; si < m_LabelStylesList.Count; si++)
        {
            for (int sij = 0; sij < m_LabelStylesList.Count; sij++)
            {
                if (m_LabelStylesList[si].m_Gradient)
                {
                    if (CheckColour(m_LabelStylesList[si].m_GradientTop, m_LabelStylesList[sij].m_GradientTop, m_Tolerance) &&
                        CheckColour(m_LabelStylesList[si].m_GradientBottom, m_LabelStylesList[sij].m_GradientBottom, m_Tolerance) &&
                        m_LabelStylesList[si].m_effectStyle == m_LabelStylesList[sij].m_effectStyle &&
                        CheckColour(m_LabelStylesList[si].m_EffectColor, m_LabelStylesList[sij].m_EffectColor, m_Tolerance))
                    {
                        Debug.Log(m_LabelStylesList[sij].m_StyleName + " is similar to " + m_LabelStylesList[si].m_StyleName);

                        if (m_LabelStylesList[si].m_StyleName != m_LabelStylesList[sij].m_StyleName)
                        {
                            m_LabelStylesList.Remove(m_LabelStylesList[sij]);
                        }
                    }
                }
                else
                {
                    if (m_LabelStylesList[si].m_Tint == m_LabelStylesList[sij].m_Tint &&
                        m_LabelStylesList[si].m_effectStyle == m_LabelStylesList[sij].m_effectStyle &&
                        CheckColour(m_LabelStylesList[si].m_EffectColor, m_LabelStylesList[sij].m_EffectColor, m_Tolerance))
                    {
                        Debug.Log(m_LabelStylesList[sij].m_StyleName + " is similar to " + m_LabelStylesList[si].m_StyleName);

                        if (m_LabelStylesList[si].m_StyleName != m_LabelStylesList[sij].m_StyleName)
                        {
                            m_LabelStylesList.Remove(m_LabelStylesList[sij]);
                        }
                    }
                }
            }
        }
    }

    public void AddStyle(UILabelStyleSettings new_style)
    {
        m_LabelStylesList.Add(new_style);
    }
    
    public void GenerateAllStyles()
    {        
        // Resources.FindObjectsOfTypeAll also returns inactive labels and labels on loaded assets,
        // not only the active scene.
        UILabel[] labels_array = Resources.FindObjectsOfTypeAll(typeof(UILabel)) as UILabel[];        

        for (int li = 0; li < labels_array.Length; li++)
        {
            CreateStyle(labels_array[li]);
        }

    }

    public bool CheckColour(Color col_first, Color col_second, int diff)
    {
        // Example: diff 5 gives 5/255 ≈ 0.0196, so red 0.50 against 0.51 (difference 0.01) passes.
        // Alpha is ignored, and because the test is strict, a diff of 0 never matches.
        float tolerance = diff / 255f;

        if (Mathf.Abs(col_first.r - col_second.r) < tolerance && Mathf.Abs(col_first.g - col_second.g) < tolerance && Mathf.Abs(col_first.b - col_second.b) < tolerance)
        {
            return true;
        }

        return false;
    }
    
    public void ApplyStyle(int style_id, UILabel label)
    {
        // The id is a direct index into m_LabelStylesList. Out of range it is logged with the
        // label's object, or null, and the label is left unchanged.
        if (style_id < 0 || style_id >= m_LabelStylesList.Count)
        {
            Debug.LogError(string.Format("Style id : {0} does not exist. Label name : {1}", style_id, label != null ? label.gameObject : null));
            return;
        }

        ApplyStyle(m_LabelStylesList[style_id], label);
    }

    public void ApplyStyle(UILabelStyleSettings style, UILabel label)
    {
        label.applyGradient = style.m_Gradient;
        // The label's current colour is copied so its alpha is kept while only RGB is replaced.
        Color text_color = label.color;

        // In debug mode both gradient stops and the text RGB become magenta, while the effect
        // settings still come from the style.
        if (SingletonMonoBehaviour<UIStyleManager>.Instance.m_Debug)
        {
            label.gradientTop = label.gradientBottom = Color.magenta;
            text_color.r = label.gradientBottom.r;
            text_color.g = label.gradientBottom.g;
            text_color.b = label.gradientBottom.b;
        }
        else
        {
            label.gradientTop = style.m_GradientTop;
            label.gradientBottom = style.m_GradientBottom;
            text_color.r = style.m_Tint.r;
            text_color.g = style.m_Tint.g;
            text_color.b = style.m_Tint.b;
        }

        label.color = text_color;

        label.effectStyle = style.m_effectStyle;
        label.effectColor = style.m_EffectColor;
    }

    /// <summary>
    /// Play mode always starts with m_Debug off, whatever was set in the inspector.
    /// </summary>
    void Start()
    {
        m_Debug = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
