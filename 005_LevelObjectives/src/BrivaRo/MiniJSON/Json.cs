using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BrivaRo.MiniJSON
{
    /// <summary>
    /// JSON text to and from plain objects: objects become Dictionary&lt;string, object&gt;, arrays
    /// List&lt;object&gt;, integers long, other numbers double, and true, false and null themselves.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// Null when the text is null or is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            Parser lParser = new Parser(json);
            try
            {
                object lValue = lParser.ReadValue();
                lParser.SkipWhitespace();
                return lParser.AtEnd ? lValue : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// Dictionaries become objects (keys by their text), other enumerables arrays, enums and
        /// numbers numbers; anything else is written as its text.
        /// </summary>
        public static string Serialize(object obj)
        {
            StringBuilder lBuilder = new StringBuilder();
            WriteValue(lBuilder, obj);
            return lBuilder.ToString();
        }

        private static void WriteValue(StringBuilder lBuilder, object value)
        {
            if (value == null)
            {
                lBuilder.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(lBuilder, value.ToString());
            }
            else if (value is bool)
            {
                lBuilder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                IDictionary lDictionary = (IDictionary)value;
                lBuilder.Append('{');
                bool lFirst = true;
                foreach (DictionaryEntry lEntry in lDictionary)
                {
                    if (!lFirst)
                    {
                        lBuilder.Append(',');
                    }
                    WriteString(lBuilder, lEntry.Key.ToString());
                    lBuilder.Append(':');
                    WriteValue(lBuilder, lEntry.Value);
                    lFirst = false;
                }
                lBuilder.Append('}');
            }
            else if (value is IEnumerable)
            {
                lBuilder.Append('[');
                bool lFirst = true;
                foreach (object lItem in (IEnumerable)value)
                {
                    if (!lFirst)
                    {
                        lBuilder.Append(',');
                    }
                    WriteValue(lBuilder, lItem);
                    lFirst = false;
                }
                lBuilder.Append(']');
            }
            else if (value is Enum)
            {
                lBuilder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is float || value is double || value is decimal)
            {
                // "R" keeps every digit, so the number reads back the same.
                lBuilder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
            {
                lBuilder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(lBuilder, value.ToString());
            }
        }

        private static void WriteString(StringBuilder lBuilder, string text)
        {
            lBuilder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': lBuilder.Append("\\\""); break;
                    case '\\': lBuilder.Append("\\\\"); break;
                    case '\b': lBuilder.Append("\\b"); break;
                    case '\f': lBuilder.Append("\\f"); break;
                    case '\n': lBuilder.Append("\\n"); break;
                    case '\r': lBuilder.Append("\\r"); break;
                    case '\t': lBuilder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            lBuilder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            lBuilder.Append(c);
                        }
                        break;
                }
            }
            lBuilder.Append('"');
        }

        /// <summary>
        /// Reads one value at a time from the text; malformed text throws FormatException.
        /// </summary>
        private class Parser
        {
            private string m_Json;
            private int m_Index;

            public Parser(string json)
            {
                m_Json = json;
            }

            public bool AtEnd
            {
                get { return m_Index >= m_Json.Length; }
            }

            public void SkipWhitespace()
            {
                while (!AtEnd && char.IsWhiteSpace(m_Json[m_Index]))
                {
                    m_Index++;
                }
            }

            private char Peek()
            {
                SkipWhitespace();
                if (AtEnd)
                {
                    throw new FormatException("Unexpected end of JSON");
                }
                return m_Json[m_Index];
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                {
                    throw new FormatException("Expected '" + c + "' at " + m_Index);
                }
                m_Index++;
            }

            public object ReadValue()
            {
                char c = Peek();
                switch (c)
                {
                    case '{':
                        return ReadObject();
                    case '[':
                        return ReadArray();
                    case '"':
                        return ReadString();
                    case 't':
                        ReadWord("true");
                        return true;
                    case 'f':
                        ReadWord("false");
                        return false;
                    case 'n':
                        ReadWord("null");
                        return null;
                    default:
                        if (c == '-' || char.IsDigit(c))
                        {
                            return ReadNumber();
                        }
                        throw new FormatException("Unexpected '" + c + "' at " + m_Index);
                }
            }

            private void ReadWord(string word)
            {
                if (string.CompareOrdinal(m_Json, m_Index, word, 0, word.Length) != 0)
                {
                    throw new FormatException("Expected " + word + " at " + m_Index);
                }
                m_Index += word.Length;
            }

            private Dictionary<string, object> ReadObject()
            {
                Dictionary<string, object> lObject = new Dictionary<string, object>();
                Expect('{');
                if (Peek() == '}')
                {
                    m_Index++;
                    return lObject;
                }
                while (true)
                {
                    if (Peek() != '"')
                    {
                        throw new FormatException("Expected a key at " + m_Index);
                    }
                    string lKey = ReadString();
                    Expect(':');
                    // A repeated key keeps its last value.
                    lObject[lKey] = ReadValue();
                    if (Peek() == ',')
                    {
                        m_Index++;
                        continue;
                    }
                    Expect('}');
                    return lObject;
                }
            }

            private List<object> ReadArray()
            {
                List<object> lArray = new List<object>();
                Expect('[');
                if (Peek() == ']')
                {
                    m_Index++;
                    return lArray;
                }
                while (true)
                {
                    lArray.Add(ReadValue());
                    if (Peek() == ',')
                    {
                        m_Index++;
                        continue;
                    }
                    Expect(']');
                    return lArray;
                }
            }

            private string ReadString()
            {
                Expect('"');
                StringBuilder lBuilder = new StringBuilder();
                while (true)
                {
                    if (AtEnd)
                    {
                        throw new FormatException("Unterminated string");
                    }
                    char c = m_Json[m_Index++];
                    if (c == '"')
                    {
                        return lBuilder.ToString();
                    }
                    if (c != '\\')
                    {
                        lBuilder.Append(c);
                        continue;
                    }
                    if (AtEnd)
                    {
                        throw new FormatException("Unterminated string");
                    }
                    char lEscape = m_Json[m_Index++];
                    switch (lEscape)
                    {
                        case '"': lBuilder.Append('"'); break;
                        case '\\': lBuilder.Append('\\'); break;
                        case '/': lBuilder.Append('/'); break;
                        case 'b': lBuilder.Append('\b'); break;
                        case 'f': lBuilder.Append('\f'); break;
                        case 'n': lBuilder.Append('\n'); break;
                        case 'r': lBuilder.Append('\r'); break;
                        case 't': lBuilder.Append('\t'); break;
                        case 'u':
                            if (m_Index + 4 > m_Json.Length)
                            {
                                throw new FormatException("Short \\u escape");
                            }
                            lBuilder.Append((char)int.Parse(m_Json.Substring(m_Index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            m_Index += 4;
                            break;
                        default:
                            throw new FormatException("Unknown escape \\" + lEscape);
                    }
                }
            }

            private object ReadNumber()
            {
                int lStart = m_Index;
                while (!AtEnd && "+-0123456789.eE".IndexOf(m_Json[m_Index]) >= 0)
                {
                    m_Index++;
                }
                string lText = m_Json.Substring(lStart, m_Index - lStart);
                long lInteger;
                if (lText.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(lText, NumberStyles.Integer, CultureInfo.InvariantCulture, out lInteger))
                {
                    return lInteger;
                }
                double lDouble;
                if (double.TryParse(lText, NumberStyles.Float, CultureInfo.InvariantCulture, out lDouble))
                {
                    return lDouble;
                }
                throw new FormatException("Bad number " + lText);
            }
        }
    }
}
