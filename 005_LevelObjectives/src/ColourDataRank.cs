/*
 * Maps a trophy rank, given as a number or a name, to an inspector-set colour; every colour
 * defaults to white.
 */
using UnityEngine;

[System.Serializable]
public class ColourDataRank
{
    [SerializeField]
    private Color m_ColorPlatinum = Color.white;
    [SerializeField]
    private Color m_ColorGold = Color.white;
    [SerializeField]
    private Color m_ColorSilver = Color.white;
    [SerializeField]
    private Color m_ColorBronze = Color.white;
    [SerializeField]
    private Color m_ColorUnranked = Color.white;

    public Color GetColor(int trophy)
    {
        // 0 is platinum through 3 bronze; any other number, negative or above 3, gets the unranked
        // colour.
        switch (trophy)
        {
            case 0: // platinum
                {
                    return m_ColorPlatinum;
                }
            case 1: // gold
                {
                    return m_ColorGold;
                }
            case 2: // silver
                {
                    return m_ColorSilver;
                }
            case 3: // bronze
                {
                    return m_ColorBronze;
                }
            default:
                {
                    return m_ColorUnranked;
                }
        }
    }
    public Color GetColor(string trophy)
    {
        // Matching is case-sensitive, so "Gold" does not match; a null string also falls to the
        // default case.
        switch (trophy)
        {
            case "platinum": // platinum
                {
                    return m_ColorPlatinum;
                }
            case "gold": // gold
                {
                    return m_ColorGold;
                }
            case "silver": // silver
                {
                    return m_ColorSilver;
                }
            case "bronze": // bronze
                {
                    return m_ColorBronze;
                }
            default:
                {
                    // The unknown-name case logs to the Unity console and separately to MoonBug
                    // with its console output off, so the message is not printed twice.
                    Debug.LogError("Invalid trophy type: " + trophy + " defaulting to bronze");
                    MoonBug.LogError("Invalid trophy type: " + trophy + " defaulting to bronze", write_to_unity_console:false);
                    // Unlike the numeric overload, an unknown name falls back to bronze rather
                    // than the unranked colour.
                    return m_ColorBronze;
                }
        }
    }
}
