// Clears the input text when selected and restores it when left empty.

using System;
using UnityEngine;

/// <summary>
/// The starting text works as a placeholder: selecting the field clears it only while it is
/// unchanged, and leaving it empty puts it back.
/// </summary>
public class FFAutoClearInput : FFValidatedInput
{
    string m_PreComment;

    void Start()
    {
        m_PreComment = value;
    }

    protected override void OnSelect(bool k_IsSelected)
    {
        base.OnSelect(k_IsSelected);

        if (k_IsSelected && value.Equals(m_PreComment))
        {
            value = string.Empty;
        }
        else if (k_IsSelected == false && string.IsNullOrEmpty(value))
        {
            value = m_PreComment;
        }
    }
}
