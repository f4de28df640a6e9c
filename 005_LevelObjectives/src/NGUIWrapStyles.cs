/*
 * Wraps text into lines of near-equal width. SplitWords breaks the text into words, each paired
 * with the whitespace before it. MinRagged measures them with NGUIText's static font state and
 * uses dynamic programming to choose line starts that minimise the summed squared gap between each
 * line and the region width. WrapTextMinRagged joins the lines with newlines, and the two nested
 * classes expose this as wrap styles, one of which first folds newlines into spaces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NGUIWrapStyles
{
    #region IgnoreLinebreaks
    public class MinRaggedOverrideLineBreaks : ITextWrapStyle
    {
        public string name
        {
            get { return "MinRaggedOverrideLineBreaks"; }
        }

        public bool WrapText(string text, out string finalText,
            int width, bool encoding, bool keepCharCount, bool linesReturnRaw = false)
        {
            return WrapTextIgnoreLinebreaks( text, out finalText, width, encoding, keepCharCount );
        }
    }

    public static bool WrapTextIgnoreLinebreaks(
        string text, out string finalText,
        int width, bool encoding, bool keepCharCount)
    {
        if (text.Contains( "\n" ))
        {
            // Folding newlines into spaces keeps WrapTextMinRagged from handing the text to the
            // default wrapper, so the paragraphs are rewrapped as one.
            text = text.Replace( '\n', ' ' );
        }
        return WrapTextMinRagged( text, out finalText, width, encoding, keepCharCount );
    }
    #endregion

    #region MinimumRags
    public class MinRaggedWrap : ITextWrapStyle
    {
        public string name
        {
            get { return "MinRaggedWrap"; }
        }

        public bool WrapText(string text, out string finalText, 
            int width, bool encoding, bool keepCharCount, bool linesReturnRaw = false)
        {
            return WrapTextMinRagged( text, out finalText, width, encoding, keepCharCount );
        }    
    }

    public static bool WrapTextMinRagged(
        string text, out string finalText, 
        int width, bool encoding, bool keepCharCount)
    {
        // SplitWords treats a newline like a space, so text with its own breaks goes to NGUI's
        // default wrapper to keep them.
        if (text.Contains("\n"))
        {
            return NGUIText.WrapTextDefault( text, out finalText, width, encoding, keepCharCount );
        }

        string[] words;
        string[] spaces;
        SplitWords( text, out spaces, out words );

        List<string> lines;
        bool passedMaxLines;
        // The width argument serves as MinRagged's line cap, the line width comes from
        // NGUIText.regionWidth, and the returned flag is MinRagged's doesFit.
        MinRagged(
            words,
            spaces,
            NGUIText.regionWidth,
            width,
            out lines,
            out passedMaxLines );

        StringBuilder result = new StringBuilder();

        for (int i = 0; i < lines.Count; ++i)
        {
            result.Append( lines[i] );
            if (i < lines.Count - 1)
            {
                result.Append( '\n' );
            }
        }

        finalText = result.ToString();
        return passedMaxLines;
    }

    /// <summary>
    /// spaces and words must be the same length, with spaces[i] holding the whitespace before
    /// words[i]. doesFit turns false if any chosen line measures wider than regionWidth.
    /// </summary>
    public static void MinRagged(
        string[] words,
        string[] spaces,
        float regionWidth, 
        int maxLines,
        out List<string> lines,
        out bool doesFit)
    {
        // wordWidthSums[i] is the width of the first i words with their preceding whitespace, so
        // any run of words is the difference of two entries.
        List<float> wordWidthSums = new List<float>( words.Length );
        wordWidthSums.Add( 0 );
        doesFit = true;
        int totalChars = 0;

        // Calculate the sums
        float totalWidth = 0;
        for (int i = 0; i < words.Length; ++i)
        {
            float wordWidth = NGUITextMeasure( words[ i ] );
            float spaceWidth = NGUITextMeasure( spaces[ i ] );
            totalWidth += wordWidth;
            totalWidth += spaceWidth;

            wordWidthSums.Add( wordWidthSums[ i ] + wordWidth + spaceWidth );
            totalChars += words[ i ].Length + spaces[ i ].Length;
        }

        // Total width over region width, rounded up: 250 in a 100-wide region gives 3 lines, and a
        // positive maxLines caps that. Zero width gives zero lines and no output.
        int numLines = Mathf.CeilToInt( totalWidth / regionWidth );

        if (maxLines > 0 && numLines > maxLines)
        {
            numLines = maxLines;
        }

        // arr[a][b] is the lowest cost of putting the first b words on a lines, paired with the
        // index of the word that starts line a.
        var arr = new List<List<KeyValuePair<float, int>>>(words.Length + 1);

        var temp = new List<KeyValuePair<float, int>>(words.Length + 1);
        arr.Add( temp );

        // No words on zero lines costs nothing; any other word count on zero lines is made
        // unreachable with float.MaxValue.
        temp.Add( new KeyValuePair<float, int>(0, -1) );

        for (int j = 0; j < words.Length; j++)
        {
            temp.Add( new KeyValuePair<float, int>( float.MaxValue, -1 ) );
        }

        for (int a = 1; a < numLines + 1; a++)
        {
            temp = new List<KeyValuePair<float, int>>(words.Length + 1);
            arr.Add( temp );

            for (int b = 0; b < words.Length + 1; b++)
            {
                KeyValuePair<float, int> pair = arr[ a - 1 ][ 0 ];
                KeyValuePair<float, int> minPair = new KeyValuePair<float, int>( pair.Key + CalculateRaggedPenalty( 0, b, wordWidthSums, regionWidth ), 0 );

                // Every start c for the last line is tried, with c == b leaving it empty; on equal
                // cost the smallest c wins.
                for (int c = 0; c < b + 1; c++)
                {
                    KeyValuePair<float, int> kvPair = arr[ a - 1 ][ c ];
                    var cost = kvPair.Key + CalculateRaggedPenalty( c, b, wordWidthSums, regionWidth);


                    if (cost < minPair.Key || (cost == minPair.Key && c < minPair.Value))
                    {
                        minPair = new KeyValuePair<float, int>( cost, c );
                    }
                }
                temp.Add( minPair );
            }
        }

        lines = new List<string>(numLines);
        int j2 = words.Length;
        var sb = new StringBuilder(totalChars);
        
        // Each entry gives the start of its line, which becomes the end of the line before it, so
        // lines come out last-first and are reversed at the end.
        for (int k = numLines; k > 0; k--)
        {
            int index = arr[ k ][ j2 ].Value;

            sb.Length = 0;
            for (int m = index; m < j2; m++)
            {
                // The whitespace before a line's first word is dropped.
                if (m != index) 
                {
                    sb.Append( spaces[ m ] );
                }

                sb.Append( words[ m ] );
            }

            string s = sb.ToString();

            float y = NGUITextMeasure( s );
            if (y > regionWidth)
                doesFit = false;

            lines.Add( s );

            j2 = index;
        }

        lines.Reverse();
    }

    /// <summary>
    /// Squared distance between X and the width of words a to b-1, plus one per gap between them.
    /// With X = 100 and three words 90 wide: (100 - 92)² = 64; overfull lines cost as much as
    /// underfull ones.
    /// </summary>
    private static float CalculateRaggedPenalty(int a, int b, List<float> wordWidths, float X)
    {
        float num = Math.Max( b - a - 1, 0 ) + (wordWidths[ b ] - wordWidths[ a ]);

        return (X - num) * (X - num);
    }
   
    // Split the string by words, but keep whitespace and newlines separate.
    public static void SplitWords(string text, out string[] result_spaces, out string[] result_words)
    {
        // Only an initial capacity guess; the lists grow past it.
        const float MAX_WORD_PER_CHARACTERS = 1.0f / 5.0f;
        if (text.Length == 0)
        {
            result_spaces = new string[] { string.Empty };
            result_words = new string[] { string.Empty };
            return;
        }

        int textLength = text.Length;
        var words = new List<string>( (int)(textLength * MAX_WORD_PER_CHARACTERS ) );
        var whitespaces = new List<string>(words.Capacity);

        int i = 0;
        int moveLength = 0;
        int lastWordBreak = 0;
        // Skipped whitespace moves i but not lastWordBreak, so the run is saved as the whitespace
        // before the next word: "Hi  there" gives spaces ["", "  "] and words ["Hi", "there"].
        while (i + moveLength < textLength)
        {
            ++moveLength;
            // ignore whitespace.
            if (IsWhiteSpaceCharacter( text[ i ] ) )
            {
                ++i;
                moveLength = 0;
                continue;
            }

            // skip encoded symbols.
            int tempEndIndex = i + moveLength;
            if (NGUIText.ParseSymbol( text, ref tempEndIndex ))
            {
                // Stops one short of the symbol's end so the next ++moveLength covers the whole
                // encoded sequence, keeping it inside the current word.
                moveLength = tempEndIndex - i - 1;
                continue;
            }

            // Check for breakpoint. If not, keep going.
            if (BreakPoint( text, i, moveLength ))
            {
                whitespaces.Add( text.Substring( lastWordBreak, i - lastWordBreak ) );
                words.Add( text.Substring( i, moveLength ) );

                lastWordBreak = i + moveLength;
                i += moveLength;
                moveLength = 0;
            }
        }

        // Saves a word still open when the loop stops; trailing whitespace with no word after it
        // is dropped.
        if (moveLength > 0)
        {
            
            whitespaces.Add( text.Substring( lastWordBreak, i - lastWordBreak ) );
            words.Add( text.Substring( i, textLength - i ) );
            lastWordBreak = i + moveLength;
        }

        result_spaces = whitespaces.ToArray();
        result_words = words.ToArray();
    }

    private static float NGUITextMeasure(string text)
    {
        float width = 0f;

        int prev = 0;
        int length = 0;

        for (int i = 0; i < text.Length; ++i)
        {
            if (NGUIText.ParseSymbol( text, ref i ))
            {
                // ParseSymbol moved i past the encoded sequence; stepping back lets the loop's ++i
                // land on the next character, so the sequence adds no width.
                i--;
                continue;
            }

            length = text[ i ];

            BMSymbol symbol = NGUIText.useSymbols ? NGUIText.GetSymbol( text, i, text.Length ) : null;
            float advance = 0;

            // Determine the width of this character
            if (symbol == null)
            {
                float glyphAdvance = NGUIText.GetGlyphWidth( length, prev );

                if (glyphAdvance != 0f)
                {
                    advance = NGUIText.finalSpacingX + glyphAdvance;
                    
                } 
                else
                {
                    // We stumbled on "\uFEFF" or "\0" character, which has
                    // no glyph drawn so has no width. Reset prev so the advance
                    // to the next character is the proper width.
                    prev = 0;
                    continue;
                }
            } 
            else
            {
                advance = NGUIText.finalSpacingX + symbol.advance * NGUIText.fontScale;
                i += symbol.sequence.Length - 1;
            }

            width += advance;
            prev = length;
        }
        return width;
    }

    /// <summary>
    /// True when a word may end between text[breakpoint + gone - 1] and the next character: at the
    /// end, before whitespace, after CJK unless punctuation follows, between a non-CJK and a CJK
    /// letter, and between a digit and a following letter. Surrogate pairs are never split.
    /// </summary>
    private static bool BreakPoint(string text, int breakpoint, int gone)
    {
        if (breakpoint + gone >= text.Length)
            return true;

        // The first character of a word
        char wordStart = text[ breakpoint + gone ];
        // The character before the current character
        char end = text[ breakpoint + gone - 1 ];

        if (IsWhiteSpaceCharacter( wordStart ))
            return true;

        if (char.IsSurrogatePair( end, wordStart ))
            return false;

        var endCJK = IsCJKCharacter( end );
        var startCJK = IsCJKCharacter( wordStart );

        if (endCJK && !char.IsPunctuation( wordStart ))
            return true;

        if (char.IsLetter( end ) && char.IsLetter( wordStart ) && !endCJK)
        {
            if (startCJK)
                return true;
        }

        if (endCJK && char.IsLetter( end ) && char.IsNumber( wordStart ))
        {
            return true;
        }

        if (char.IsNumber( end ) && char.IsLetter( wordStart ))
        {
            return true;
        }

        return false;
    }

    private static bool IsCJKCharacter(char c)
    {
        // Everything from U+3000 upward counts as CJK.
        return c > 12287;
    }

    private static bool IsWhiteSpaceCharacter(char c)
    {
        // Only these five characters count; tabs and other whitespace stay inside words.
        return c == '\n'
            || c == ' '
            || c == '\u200A'
            || c == '\u200B'
            || c == '\u2009';
    }

    #endregion
}
