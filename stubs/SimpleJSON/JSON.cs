// Stand-in for the SimpleJSON library, which no package registry here serves: a small JSON parser
// with only the members the viewer calls. A key that is missing gives a node that compares equal
// to null, reads as "" and 0, and whose AsArray and AsObject are null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode : IEnumerable
    {
        public virtual JSONNode this[string key] { get { return new JSONMissing(); } }
        public virtual JSONNode this[int index] { get { return new JSONMissing(); } }
        public virtual string Value { get { return string.Empty; } }
        public virtual int Count { get { return 0; } }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
        }

        public float AsFloat
        {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
        }

        public bool AsBool
        {
            get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
        }

        protected virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public IEnumerator GetEnumerator() { return Children.GetEnumerator(); }

        /// <summary>
        /// ToString gives the raw value in this stub, and "" for arrays and objects. SimpleJSON
        /// instead writes the node out as JSON text, with strings in quotes.
        /// </summary>
        public override string ToString() { return Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = a is null || a is JSONMissing;
            bool bNull = b is null || b is JSONMissing;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static JSONNode Parse(string json)
        {
            if (json == null) return null;
            var parser = new Parser(json);
            parser.SkipSpace();
            if (parser.AtEnd) return null;
            JSONNode node = parser.ReadValue();
            parser.SkipSpace();
            if (!parser.AtEnd) throw new FormatException("JSON: unexpected text at " + parser.Position);
            return node;
        }

        private class Parser
        {
            private readonly string _text;
            public int Position;

            public Parser(string text) { _text = text; }

            public bool AtEnd { get { return Position >= _text.Length; } }

            public void SkipSpace()
            {
                while (!AtEnd && char.IsWhiteSpace(_text[Position])) Position++;
            }

            private char Next()
            {
                if (AtEnd) throw new FormatException("JSON: unexpected end");
                return _text[Position++];
            }

            private void Expect(char c)
            {
                SkipSpace();
                if (Next() != c) throw new FormatException("JSON: '" + c + "' expected at " + (Position - 1));
            }

            public JSONNode ReadValue()
            {
                SkipSpace();
                if (AtEnd) throw new FormatException("JSON: value expected");
                char c = _text[Position];
                if (c == '{')
                {
                    var obj = new JSONClass();
                    Position++;
                    SkipSpace();
                    if (!AtEnd && _text[Position] == '}') { Position++; return obj; }
                    while (true)
                    {
                        SkipSpace();
                        if (Next() != '"') throw new FormatException("JSON: key expected at " + (Position - 1));
                        string key = ReadString();
                        Expect(':');
                        obj.Add(key, ReadValue());
                        SkipSpace();
                        char sep = Next();
                        if (sep == '}') return obj;
                        if (sep != ',') throw new FormatException("JSON: ',' or '}' expected at " + (Position - 1));
                    }
                }
                if (c == '[')
                {
                    var array = new JSONArray();
                    Position++;
                    SkipSpace();
                    if (!AtEnd && _text[Position] == ']') { Position++; return array; }
                    while (true)
                    {
                        array.Add(ReadValue());
                        SkipSpace();
                        char sep = Next();
                        if (sep == ']') return array;
                        if (sep != ',') throw new FormatException("JSON: ',' or ']' expected at " + (Position - 1));
                    }
                }
                if (c == '"')
                {
                    Position++;
                    return new JSONData(ReadString());
                }
                int start = Position;
                while (!AtEnd && "{}[],:\" \t\r\n".IndexOf(_text[Position]) < 0) Position++;
                string word = _text.Substring(start, Position - start);
                double number;
                if (word == "true" || word == "false" || word == "null"
                    || double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return new JSONData(word == "null" ? string.Empty : word);
                }
                throw new FormatException("JSON: unexpected '" + word + "' at " + start);
            }

            private string ReadString()
            {
                var sb = new StringBuilder();
                while (true)
                {
                    char c = Next();
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    char e = Next();
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 't': sb.Append('\t'); break;
                        case 'r': sb.Append('\r'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (Position + 4 > _text.Length) throw new FormatException("JSON: bad \\u escape");
                            sb.Append((char)int.Parse(_text.Substring(Position, 4), NumberStyles.HexNumber));
                            Position += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }
        }
    }

    public class JSONData : JSONNode
    {
        private readonly string _value;

        public JSONData(string value) { _value = value; }

        public override string Value { get { return _value; } }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public void Add(JSONNode item) { _items.Add(item); }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONMissing(); }
        }

        public override int Count { get { return _items.Count; } }

        protected override IEnumerable<JSONNode> Children { get { return _items; } }
    }

    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        public void Add(string key, JSONNode item)
        {
            _items.RemoveAll(pair => pair.Key == key);
            _items.Add(new KeyValuePair<string, JSONNode>(key, item));
        }

        public override JSONNode this[string key]
        {
            get
            {
                foreach (var pair in _items)
                    if (pair.Key == key) return pair.Value;
                return new JSONMissing();
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index].Value : new JSONMissing(); }
        }

        public override int Count { get { return _items.Count; } }

        protected override IEnumerable<JSONNode> Children
        {
            get { foreach (var pair in _items) yield return pair.Value; }
        }
    }

    /// <summary>
    /// What a missing key or index gives: equal to null, empty, and not an array or an object.
    /// </summary>
    public class JSONMissing : JSONNode
    {
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) { return JSONNode.Parse(json); }
    }
}
