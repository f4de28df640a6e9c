// Stand-in for MiniJSON's Json: a JSON reader and writer (objects as Dictionary<string,object>, arrays as List<object>, integers as long, reals as double).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses JSON text; null for null text or text that is not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            Parser parser = new Parser(json);
            object value;
            if (!parser.TryValue(out value))
            {
                return null;
            }
            parser.SkipWhite();
            return parser.AtEnd ? value : null;
        }

        /// <summary>Writes a value as JSON: dictionaries as objects, lists as arrays, numbers, bools, null and text; anything else as its text.</summary>
        public static string Serialize(object obj)
        {
            StringBuilder builder = new StringBuilder();
            WriteValue(builder, obj);
            return builder.ToString();
        }

        static void WriteValue(StringBuilder builder, object value)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                WriteString(builder, (string)value);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                IDictionary dict = (IDictionary)value;
                builder.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dict)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    WriteString(builder, entry.Key.ToString());
                    builder.Append(':');
                    WriteValue(builder, entry.Value);
                    first = false;
                }
                builder.Append('}');
            }
            else if (value is IList)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (IList)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    WriteValue(builder, item);
                    first = false;
                }
                builder.Append(']');
            }
            else if (value is char)
            {
                WriteString(builder, value.ToString());
            }
            else if (value is float)
            {
                builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double || value is decimal)
            {
                builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is int || value is uint || value is long || value is sbyte || value is byte || value is short || value is ushort || value is ulong)
            {
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(builder, value.ToString());
            }
        }

        static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        sealed class Parser
        {
            readonly string m_Json;
            int m_Index;

            public Parser(string json)
            {
                m_Json = json;
            }

            public bool AtEnd
            {
                get { return m_Index >= m_Json.Length; }
            }

            public void SkipWhite()
            {
                while (m_Index < m_Json.Length && char.IsWhiteSpace(m_Json[m_Index]))
                {
                    m_Index++;
                }
            }

            public bool TryValue(out object value)
            {
                value = null;
                SkipWhite();
                if (AtEnd)
                {
                    return false;
                }
                char c = m_Json[m_Index];
                if (c == '{')
                {
                    return TryObject(out value);
                }
                if (c == '[')
                {
                    return TryArray(out value);
                }
                if (c == '"')
                {
                    string text;
                    bool ok = TryString(out text);
                    value = text;
                    return ok;
                }
                if (c == '-' || (c >= '0' && c <= '9'))
                {
                    return TryNumber(out value);
                }
                if (Word("true"))
                {
                    value = true;
                    return true;
                }
                if (Word("false"))
                {
                    value = false;
                    return true;
                }
                return Word("null");
            }

            bool Word(string word)
            {
                if (string.CompareOrdinal(m_Json, m_Index, word, 0, word.Length) == 0)
                {
                    m_Index += word.Length;
                    return true;
                }
                return false;
            }

            bool TryObject(out object value)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                value = dict;
                m_Index++;
                SkipWhite();
                if (!AtEnd && m_Json[m_Index] == '}')
                {
                    m_Index++;
                    return true;
                }
                while (true)
                {
                    SkipWhite();
                    string key;
                    if (AtEnd || m_Json[m_Index] != '"' || !TryString(out key))
                    {
                        return false;
                    }
                    SkipWhite();
                    if (AtEnd || m_Json[m_Index] != ':')
                    {
                        return false;
                    }
                    m_Index++;
                    object item;
                    if (!TryValue(out item))
                    {
                        return false;
                    }
                    dict[key] = item;
                    SkipWhite();
                    if (AtEnd)
                    {
                        return false;
                    }
                    char c = m_Json[m_Index++];
                    if (c == '}')
                    {
                        return true;
                    }
                    if (c != ',')
                    {
                        return false;
                    }
                }
            }

            bool TryArray(out object value)
            {
                List<object> list = new List<object>();
                value = list;
                m_Index++;
                SkipWhite();
                if (!AtEnd && m_Json[m_Index] == ']')
                {
                    m_Index++;
                    return true;
                }
                while (true)
                {
                    object item;
                    if (!TryValue(out item))
                    {
                        return false;
                    }
                    list.Add(item);
                    SkipWhite();
                    if (AtEnd)
                    {
                        return false;
                    }
                    char c = m_Json[m_Index++];
                    if (c == ']')
                    {
                        return true;
                    }
                    if (c != ',')
                    {
                        return false;
                    }
                }
            }

            bool TryString(out string value)
            {
                value = null;
                StringBuilder builder = new StringBuilder();
                m_Index++;
                while (m_Index < m_Json.Length)
                {
                    char c = m_Json[m_Index++];
                    if (c == '"')
                    {
                        value = builder.ToString();
                        return true;
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    if (AtEnd)
                    {
                        return false;
                    }
                    c = m_Json[m_Index++];
                    switch (c)
                    {
                        case '"':
                        case '\\':
                        case '/': builder.Append(c); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'u':
                            int code;
                            if (m_Index + 4 > m_Json.Length || !int.TryParse(m_Json.Substring(m_Index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            {
                                return false;
                            }
                            builder.Append((char)code);
                            m_Index += 4;
                            break;
                        default:
                            return false;
                    }
                }
                return false;
            }

            bool TryNumber(out object value)
            {
                value = null;
                int start = m_Index;
                bool real = false;
                while (m_Index < m_Json.Length && "+-0123456789.eE".IndexOf(m_Json[m_Index]) >= 0)
                {
                    char c = m_Json[m_Index];
                    real |= c == '.' || c == 'e' || c == 'E';
                    m_Index++;
                }
                string text = m_Json.Substring(start, m_Index - start);
                if (!real)
                {
                    long whole;
                    if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                    {
                        value = whole;
                        return true;
                    }
                }
                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    value = number;
                    return true;
                }
                return false;
            }
        }
    }
}
