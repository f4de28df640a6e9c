/*
 * Wraps text in Unity rich-text colour and size tags, with optional bold-italic tags; the Color
 * overload turns its colour into a hex string and hands off to the string overload.
 */
using UnityEngine;

public class FancyDebug
{
    #region Class-Level Methods

    public static string ColoredFormat( string text, string formatColor = "white", int size = 14, bool colorize = true )
    {
        return string.Format(M.E("<color={0}><size={1}>{2}{3}{4}</size></color>"), formatColor, size, colorize ? "<b><i>" : string.Empty, text, colorize ? "</i></b>" : string.Empty);
    }

    /// <summary>
    /// The same with the colour given as a Color, written as #RRGGBBAA.
    /// </summary>
    public static string ColoredFormat( string text, Color formatColor, int size = 14, bool colorize = true )
    {
        Color32 c = formatColor;
        // Color32 holds each channel as a 0–255 byte, so X2 gives two hex digits per channel, e.g.
        // Color.red becomes #FF0000FF.
        return ColoredFormat(text, string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a), size, colorize);
    }

    #endregion
}
