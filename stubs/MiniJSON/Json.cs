// Stand-in for the MiniJSON library's Json.Serialize, written from how the game calls it.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    /// <summary>
    /// Writes an object as compact JSON, recursing through dictionaries and lists. Unlike MiniJSON,
    /// this stub offers no Deserialize, and its string quoting is done by the SimpleJSON stub's
    /// Quote.
    /// </summary>
    public static class Json
    {
        /// <summary>Writes dictionaries, lists and arrays, strings, numbers, booleans and null as compact JSON.</summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null: sb.Append("null"); break;
                case string s: WriteString(sb, s); break;
                case char c: WriteString(sb, c.ToString()); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case IDictionary dict:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, e.Key.ToString());
                        sb.Append(':');
                        Write(sb, e.Value);
                    }
                    sb.Append('}');
                    break;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(sb, list[i]);
                    }
                    sb.Append(']');
                    break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IConvertible n when value.GetType().IsPrimitive || value is decimal:
                    sb.Append(n.ToString(CultureInfo.InvariantCulture));
                    break;
                default: WriteString(sb, value.ToString()); break;
            }
        }

        /// <summary>A JSON string literal, quoted as the SimpleJSON stand-in writes it.</summary>
        private static void WriteString(StringBuilder sb, string s) { SimpleJSON.JSONNode.Quote(sb, s); }
    }
}
