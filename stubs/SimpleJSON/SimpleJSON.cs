// Stand-in for the SimpleJSON library (JSONNode tree and parser), written from how the game calls it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }

    /// <summary>A node of a JSON tree. A plain JSONNode is an empty node: it has no children and an empty value.</summary>
    public class JSONNode
    {
        /// <summary>
        /// The indexers here are read-only. SimpleJSON's indexers also have a setter that adds or
        /// replaces a child, so in this stub a tree can be built only by parsing.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return JSONMissing.Instance; } }
        public virtual JSONNode this[int aIndex] { get { return JSONMissing.Instance; } }
        /// <summary>
        /// Read-only here, while SimpleJSON's Value also has a setter. A node's text here is fixed
        /// when the parser creates it.
        /// </summary>
        public virtual string Value { get { return ""; } }
        public virtual int Count { get { return 0; } }
        internal virtual bool IsNull { get { return false; } }

        public virtual int AsInt
        {
            get
            {
                int v;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal virtual void Write(StringBuilder sb) { }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (b == null || (b is JSONNode bn && bn.IsNull)) return a is null || a.IsNull;
            return false;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>Parses JSON text into a tree; throws FormatException on malformed text.</summary>
        public static JSONNode Parse(string aJSON) { return new Parser(aJSON).ParseDocument(); }

        private sealed class Parser
        {
            private readonly string s;
            private int p;
            public Parser(string text) { s = text ?? ""; }

            public JSONNode ParseDocument()
            {
                JSONNode n = ParseValue();
                SkipWs();
                if (p < s.Length) throw Error("trailing text");
                return n;
            }

            private Exception Error(string what) { return new FormatException("JSON parse error at " + p + ": " + what); }
            private void SkipWs() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }
            private void Expect(char c) { SkipWs(); if (p >= s.Length || s[p] != c) throw Error("expected '" + c + "'"); p++; }

            private JSONNode ParseValue()
            {
                SkipWs();
                if (p >= s.Length) throw Error("unexpected end");
                char c = s[p];
                if (c == '{')
                {
                    p++;
                    var obj = new JSONClass();
                    SkipWs();
                    if (p < s.Length && s[p] == '}') { p++; return obj; }
                    while (true)
                    {
                        SkipWs();
                        if (p >= s.Length || s[p] != '"') throw Error("expected key");
                        string key = ParseString();
                        Expect(':');
                        obj.Add(key, ParseValue());
                        SkipWs();
                        if (p < s.Length && s[p] == ',') { p++; continue; }
                        Expect('}');
                        return obj;
                    }
                }
                if (c == '[')
                {
                    p++;
                    var arr = new JSONArray();
                    SkipWs();
                    if (p < s.Length && s[p] == ']') { p++; return arr; }
                    while (true)
                    {
                        arr.List.Add(ParseValue());
                        SkipWs();
                        if (p < s.Length && s[p] == ',') { p++; continue; }
                        Expect(']');
                        return arr;
                    }
                }
                if (c == '"') return new JSONData(ParseString());
                if (Word("true")) return new JSONData("true", JSONData.Kind.Bool);
                if (Word("false")) return new JSONData("false", JSONData.Kind.Bool);
                if (Word("null")) return new JSONData("", JSONData.Kind.Null);
                int start = p;
                if (p < s.Length && s[p] == '-') p++;
                while (p < s.Length && ("0123456789.eE+-".IndexOf(s[p]) >= 0)) p++;
                string num = s.Substring(start, p - start);
                double d;
                if (num.Length == 0 || !double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    throw Error("unexpected character '" + c + "'");
                return new JSONData(num, JSONData.Kind.Number);
            }

            private bool Word(string w)
            {
                if (string.CompareOrdinal(s, p, w, 0, w.Length) != 0) return false;
                p += w.Length;
                return true;
            }

            private string ParseString()
            {
                p++; // opening quote
                var sb = new StringBuilder();
                while (true)
                {
                    if (p >= s.Length) throw Error("unterminated string");
                    char c = s[p++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (p >= s.Length) throw Error("unterminated escape");
                    char e = s[p++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (p + 4 > s.Length) throw Error("short \\u escape");
                            sb.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            p += 4;
                            break;
                        default: sb.Append(e); break; // \" \\ \/
                    }
                }
            }
        }
    }

    /// <summary>A JSON scalar: string, number, true/false or null. Numbers and booleans keep their source text.</summary>
    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }
        private readonly string m_Data;
        private readonly Kind m_Kind;

        internal JSONData(string aData, Kind kind = Kind.String) { m_Data = aData; m_Kind = kind; }

        public override string Value { get { return m_Data; } }
        internal override bool IsNull { get { return m_Kind == Kind.Null; } }

        internal override void Write(StringBuilder sb)
        {
            if (m_Kind == Kind.String) Quote(sb, m_Data);
            else sb.Append(m_Kind == Kind.Null ? "null" : m_Data);
        }
    }

    /// <summary>A JSON object; keys keep their insertion order (a repeated key keeps its first place, last value).</summary>
    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> m_List = new List<KeyValuePair<string, JSONNode>>();
        private readonly Dictionary<string, int> m_Index = new Dictionary<string, int>();

        public override JSONNode this[string aKey] { get { int i; return m_Index.TryGetValue(aKey, out i) ? m_List[i].Value : JSONMissing.Instance; } }
        public override JSONNode this[int aIndex] { get { return aIndex < 0 || aIndex >= m_List.Count ? JSONMissing.Instance : m_List[aIndex].Value; } }
        public override int Count { get { return m_List.Count; } }

        internal void Add(string aKey, JSONNode aItem)
        {
            int i;
            if (m_Index.TryGetValue(aKey, out i)) m_List[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else { m_Index[aKey] = m_List.Count; m_List.Add(new KeyValuePair<string, JSONNode>(aKey, aItem)); }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                Quote(sb, m_List[i].Key);
                sb.Append(':');
                m_List[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    /// <summary>A JSON array.</summary>
    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> List = new List<JSONNode>();

        public override JSONNode this[int aIndex] { get { return aIndex < 0 || aIndex >= List.Count ? JSONMissing.Instance : List[aIndex]; } }
        public override int Count { get { return List.Count; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < List.Count; i++)
            {
                if (i > 0) sb.Append(',');
                List[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    /// <summary>What a missing key or index reads as: equal to null, Value "", AsInt 0, Count 0, and missing children.</summary>
    internal sealed class JSONMissing : JSONNode
    {
        /// <summary>
        /// One shared instance stands for every missing key or index, and nothing set on it reaches
        /// the parent. SimpleJSON instead returns a lazy creator that inserts itself into its
        /// parent once a value is assigned to it.
        /// </summary>
        public static readonly JSONMissing Instance = new JSONMissing();
        internal override bool IsNull { get { return true; } }
    }
}
