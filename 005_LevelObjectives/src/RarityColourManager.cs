using System;
using UnityEngine;

/// <summary>
/// Scene singleton holding the colours each card rarity is tinted with.
/// </summary>
public class RarityColourManager : SingletonMonoBehaviour<RarityColourManager>
{
    /// <summary>
    /// A new entry holds only LightColour and starts white until the scene sets it.
    /// </summary>
    [Serializable]
    public class RarityColours
    {
        public Color LightColour = Color.white;
    }

    [SerializeField]
    RarityColours m_CommonColours = new RarityColours();

    [SerializeField]
    RarityColours m_UncommonColours = new RarityColours();

    [SerializeField]
    RarityColours m_RareColours = new RarityColours();

    [SerializeField]
    RarityColours m_EpicColours = new RarityColours();

    [SerializeField]
    RarityColours m_LegendaryColours = new RarityColours();

    /// <summary>
    /// These return the serialized instances themselves, so changing a returned entry changes the
    /// manager's colour.
    /// </summary>
    public RarityColours CommonColours { get { return m_CommonColours; } }

    public RarityColours UncommonColours { get { return m_UncommonColours; } }

    public RarityColours RareColours { get { return m_RareColours; } }

    public RarityColours EpicColours { get { return m_EpicColours; } }

    public RarityColours LegendaryColours { get { return m_LegendaryColours; } }
}
