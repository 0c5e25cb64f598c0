// Replacement of the SimpleJSON library (no registry serves it), written from the scripts' calls:
// JSON.Parse, JSONNode indexers and conversions, JSONArray. A missing key reads as a node equal to
// null, and ToString gives JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable
    {
        /// <summary>
        /// Assigning a key on a missing node is dropped here, as on every node but an object.
        /// SimpleJSON's node for a missing key instead creates an object on assignment and links it
        /// into its parent.
        /// </summary>
        public virtual JSONNode this[string key] { get => new JSONMissing(); set { } }
        public virtual JSONNode this[int index] => new JSONMissing();
        public virtual int Count => 0;
        public virtual string Value => null;

        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)d : 0;
        public JSONArray AsArray => this as JSONArray;

        public virtual IEnumerator GetEnumerator() => Enumerable.Empty<JSONNode>().GetEnumerator();

        public static implicit operator string(JSONNode node) => node == null ? null : node.Value;
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a is JSONMissing || a is JSONNull;
            if (b == null) return aNull;
            // Apart from null, a node equals only the very same reference here, so a string node
            // never equals a string holding its text. A missing node also never equals another
            // missing node. SimpleJSON compares string and number nodes by value and counts both
            // sides as null when either is a missing or null node.
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        internal static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                foreach (var item in items) if (item.Key == key) return item.Value;
                return new JSONMissing();
            }
            set
            {
                items.RemoveAll(i => i.Key == key);
                items.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }

        public override int Count => items.Count;
        public override IEnumerator GetEnumerator() => items.Select(i => i.Value).GetEnumerator();
        public override string ToString() => "{" + string.Join(",", items.Select(i => Quote(i.Key) + ":" + i.Value.ToString())) + "}";
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : new JSONMissing();

        public void Add(JSONNode node) => items.Add(node);
        public override int Count => items.Count;
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        public override string ToString() => "[" + string.Join(",", items) + "]";
    }

    public class JSONString : JSONNode
    {
        readonly string value;
        public JSONString(string value) { this.value = value; }
        public override string Value => value;
        public override string ToString() => Quote(value);
    }

    /// <summary>A number, true or false: kept as written.</summary>
    public class JSONLiteral : JSONNode
    {
        readonly string value;
        public JSONLiteral(string value) { this.value = value; }
        public override string Value => value;
        public override string ToString() => value;
    }

    public class JSONNull : JSONNode
    {
        public override string ToString() => "null";
    }

    /// <summary>What a missing key or index reads as; equal to null, and empty when indexed further.</summary>
    public class JSONMissing : JSONNode
    {
        public override string ToString() => string.Empty;
    }

    public static class JSON
    {
        /// <summary>Returns null for empty or malformed text.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            int pos = 0;
            try
            {
                var node = ReadValue(text, ref pos);
                SkipSpace(text, ref pos);
                return pos == text.Length ? node : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        static void Expect(string s, ref int pos, char c)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length || s[pos] != c) throw new FormatException("Expected " + c + " at " + pos);
            pos++;
        }

        static JSONNode ReadValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length) throw new FormatException("Unexpected end");
            switch (s[pos])
            {
                case '{':
                    var obj = new JSONObject();
                    pos++;
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == '}') { pos++; return obj; }
                    while (true)
                    {
                        SkipSpace(s, ref pos);
                        var key = ReadString(s, ref pos);
                        Expect(s, ref pos, ':');
                        obj[key] = ReadValue(s, ref pos);
                        SkipSpace(s, ref pos);
                        if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                        Expect(s, ref pos, '}');
                        return obj;
                    }
                case '[':
                    var array = new JSONArray();
                    pos++;
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ']') { pos++; return array; }
                    while (true)
                    {
                        array.Add(ReadValue(s, ref pos));
                        SkipSpace(s, ref pos);
                        if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                        Expect(s, ref pos, ']');
                        return array;
                    }
                case '"':
                    return new JSONString(ReadString(s, ref pos));
                default:
                    int start = pos;
                    while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || "+-.".IndexOf(s[pos]) >= 0)) pos++;
                    var word = s.Substring(start, pos - start);
                    if (word == "null") return new JSONNull();
                    if (word == "true" || word == "false" || double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        return new JSONLiteral(word);
                    // An unquoted word that is not null, true, false or a number makes the whole
                    // parse give null. SimpleJSON keeps such a word as a string and reads true,
                    // false and null in any letter case.
                    throw new FormatException("Bad value at " + start);
            }
        }

        static string ReadString(string s, ref int pos)
        {
            if (pos >= s.Length || s[pos] != '"') throw new FormatException("Expected string at " + pos);
            var sb = new StringBuilder();
            for (pos++; pos < s.Length; pos++)
            {
                char c = s[pos];
                if (c == '"') { pos++; return sb.ToString(); }
                if (c != '\\') { sb.Append(c); continue; }
                if (++pos >= s.Length) break;
                switch (s[pos])
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 >= s.Length) throw new FormatException("Bad escape");
                        sb.Append((char)Convert.ToInt32(s.Substring(pos + 1, 4), 16));
                        pos += 4;
                        break;
                    default: sb.Append(s[pos]); break;
                }
            }
            throw new FormatException("Unterminated string");
        }
    }
}
