using System;
using System.Collections.Generic;

/// <summary>
/// Kerning is a flat list of pairs: character, offset, character, offset.
/// </summary>
[Serializable]
public class BMGlyph
{
    /// <summary>
    /// Glyph's index in the BMFont's glyph array
    /// </summary>
    public int index;

    /// <summary>
    /// Glyph's character ID's position within the atlas.
    /// </summary>
    public int x, y;

    /// <summary>
    /// Pixel dimensions of the glyph's character in the atlas.
    /// </summary>
    public int width, height;

    /// <summary>
    /// Offset to be applied to the glyph when drawing the character
    /// </summary>
    public int offsetX, offsetY;

    /// <summary>
    /// Cursor advancement after drawing this glyph
    /// </summary>
    public int advance;

    public int channel;

    /// <summary>
    /// Glyph's array of kerning pair offsets
    /// </summary>
    public List<int> kerning;

    /// <summary>
    /// Retrieves the kerning pairs specified for the current character.
    /// </summary>
    /// <param name='nextChar'>
    /// The next character in the string to be drawn with this glyph
    /// </param>
    public int GetKerning(int nextChar)
    {
        // Character 0 always yields 0, and the first matching pair wins. With [65, -2],
        // GetKerning(65) is -2.
        if (kerning != null && nextChar != 0)
        {
            for (int i = 0, imax = kerning.Count; i < imax; i += 2)
            {
                if (kerning[i] == nextChar)
                    return kerning[i + 1];
            }
        }
        return 0;
    }

    /// <summary>
    /// Used to modify the glyph at runtime
    /// </summary>
    public void SetKerning(int previousChar, int offset)
    {
        if (kerning == null)
        {
            kerning = new List<int>();
        }

        // An existing pair has its offset replaced; otherwise the pair is appended. For example,
        // [65, -2] plus (86, -1) gives [65, -2, 86, -1].
        for (int i = 0; i < kerning.Count; i += 2)
        {
            if (kerning[i] == previousChar)
            {
                kerning[i + 1] = offset;
                return;
            }
        }

        kerning.Add(previousChar);
        kerning.Add(offset);
    }

    /// <summary>
    /// Trim the glyph by the specified values.
    /// </summary>
    public void Trim(int xMin, int yMin, int xMax, int yMax)
    {
        // The right and bottom edges are taken before the left and top trims move x and y.
        int xMax2 = x + width;
        int yMax2 = y + height;

        if (x < xMin)
        {
            // The offset grows by the trimmed amount so the remaining pixels draw in the same
            // place: x 10, width 20, xMin 12 gives x 12, width 18, offsetX +2.
            int xOffset = xMin - x;
            x += xOffset;
            width -= xOffset;
            offsetX += xOffset;
        }

        if (y < yMin)
        {
            int yOffset = yMin - y;
            y += yOffset;
            height -= yOffset;
            offsetY += yOffset;
        }

        if (xMax2 > xMax) width -= xMax2 - xMax;
        if (yMax2 > yMax) height -= yMax2 - yMax;
    }
}
