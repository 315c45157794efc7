using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Zennetia.SyraLor
{
    /// <summary>
    /// A parsed JSON object: its members in document order. Nested objects are JsonDocuments,
    /// arrays are ArrayNodes, numbers are doubles, and true/false/null keep their .NET forms.
    /// ToString writes the JSON text back.
    /// </summary>
    public class JsonDocument : IEnumerable<string>
    {
        /// <summary>
        /// _keys keeps document order and _values gives lookup. The setter appends a key only the
        /// first time, so reassigning a member keeps its original position.
        /// </summary>
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public JsonDocument()
        {
        }

        /// <summary>Parses the text, which must hold one JSON object.</summary>
        public JsonDocument(string text)
        {
            var reader = new JsonTextReader(text);
            // The type check comes after ExpectEnd, so trailing text is reported before a
            // non-object value. The parsed members are then copied into this instance.
            var doc = reader.ReadValue() as JsonDocument;
            reader.ExpectEnd();
            if (doc == null)
                throw new FormatException("The JSON text does not hold an object.");
            foreach (var key in doc._keys)
                this[key] = doc._values[key];
        }

        public int Count
        {
            get { return _keys.Count; }
        }

        /// <summary>The member's value; null when the document has no such member.</summary>
        public object this[string key]
        {
            get
            {
                object value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (!_values.ContainsKey(key))
                    _keys.Add(key);
                _values[key] = value;
            }
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        /// <summary>The member converted to T (numbers to the asked numeric type).</summary>
        public T Get<T>(string key)
        {
            return JSONObject.ConvertValue<T>(this[key]);
        }

        /// <summary>The value under key, or defaultValue when there is none.</summary>
        public T GetOrDefault<T>(string key, T defaultValue)
        {
            // A member that is present but null also yields defaultValue.
            object value = Contains(key) ? this[key] : null;
            return value == null ? defaultValue : JSONObject.ConvertValue<T>(value);
        }

        public ICollection<string> Keys
        {
            // Returns a fresh list, so changing it does not affect the document.
            get { return new List<string>(this); }
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>A number in JSON form (invariant culture, round-trip precision).</summary>
        public static string FormatNumber(object value)
        {
            // "R" round-trips doubles and floats. The invariant culture keeps '.' as the decimal
            // separator whatever the thread culture is.
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            JsonTextWriter.Write(sb, this);
            return sb.ToString();
        }
    }

    /// <summary>A parsed JSON array.</summary>
    public class ArrayNode : List<object>
    {
        public override string ToString()
        {
            var sb = new StringBuilder();
            JsonTextWriter.Write(sb, this);
            return sb.ToString();
        }
    }

    /// <summary>A JSON array of a JSONObject: its items are JSONObjects, JSONArrays or plain values.</summary>
    public class JSONArray : List<object>
    {
        public JSONArray()
        {
        }

        public JSONArray(IEnumerable items)
        {
            foreach (var item in items)
                Add(JSONObject.FromDocumentValue(item));
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            JsonTextWriter.Write(sb, this);
            return sb.ToString();
        }
    }

    /// <summary>
    /// A JSON object built in code or read from a JsonDocument. Reading a missing member gives
    /// null; Get returns the given default instead. ToString writes the JSON text; values that
    /// are JsonDocuments or ArrayNodes are written as the JSON they hold.
    /// </summary>
    public partial class JSONObject
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public JSONObject()
        {
        }

        /// <summary>Copies the document; nested objects and arrays become JSONObjects and JSONArrays.</summary>
        public JSONObject(JsonDocument document)
        {
            foreach (var key in document)
                this[key] = FromDocumentValue(document[key]);
        }

        /// <summary>Parses the JSON text.</summary>
        public JSONObject(string text)
            : this(new JsonDocument(text))
        {
        }

        /// <summary>Reads the JSON text of the stream (UTF-8).</summary>
        public JSONObject(Stream stream)
            : this(new StreamReader(stream, Encoding.UTF8).ReadToEnd())
        {
        }

        /// <summary>
        /// Keys go through invariant ToString. Two keys that print alike, such as 1 and "1", become
        /// one member that holds the later value.
        /// </summary>
        public JSONObject(IDictionary dictionary)
        {
            foreach (DictionaryEntry entry in dictionary)
                this[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = entry.Value;
        }

        internal static object FromDocumentValue(object value)
        {
            if (value is JsonDocument)
                return new JSONObject((JsonDocument)value);
            if (value is ArrayNode)
                return new JSONArray((ArrayNode)value);
            return value;
        }

        public ICollection<string> Keys
        {
            // AsReadOnly wraps the live list, so the collection reflects later adds and removes.
            get { return _keys.AsReadOnly(); }
        }

        public int Count
        {
            get { return _keys.Count; }
        }

        public object this[string key]
        {
            get
            {
                object value;
                return _values.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (!_values.ContainsKey(key))
                    _keys.Add(key);
                _values[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            _keys.Remove(key);
            return _values.Remove(key);
        }

        /// <summary>The member converted to T, or the default when it is missing or null.</summary>
        public T Get<T>(string key, T defaultValue)
        {
            object value;
            // A member that is present but null yields the default, the same as a missing one.
            if (!_values.TryGetValue(key, out value) || value == null)
                return defaultValue;
            return ConvertValue<T>(value);
        }

        public T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        /// <summary>
        /// The order matters: null, then an exact type, then enums (by name from a string, else by
        /// integer), then Convert.ChangeType. Nullable targets convert to their underlying type
        /// first. For example, 2.5 to int gives 2 and 3.5 gives 4, because ChangeType rounds half
        /// to even.
        /// </summary>
        internal static T ConvertValue<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
                return (T)(value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture)));
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>Whether the value can be written as JSON.</summary>
        public static bool IsSerializableValue(object value)
        {
            return JsonTextWriter.CanWrite(value);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            JsonTextWriter.Write(sb, this);
            return sb.ToString();
        }
    }

    /// <summary>String escaping for JSON literals.</summary>
    internal static class JsonStringEncoder
    {
        /// <summary>The text with JSON escapes, in double quotes unless quote is false.</summary>
        public static string EscapeForLiteral(string text, bool quote = true)
        {
            // The capacity adds 2 for the quotes.
            var sb = new StringBuilder(text.Length + 2);
            if (quote) sb.Append('"');
            foreach (char c in text)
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
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            if (quote) sb.Append('"');
            return sb.ToString();
        }
    }

    /// <summary>Writes JSONObjects, JsonDocuments, arrays and plain values as JSON text.</summary>
    internal static class JsonTextWriter
    {
        public static bool CanWrite(object value)
        {
            // CanWrite checks only the top-level value. Items nested inside a dictionary or
            // sequence can still make Write throw.
            return value == null || value is string || value is bool || value is char || value is DateTime ||
                   value is Enum || IsNumber(value) || value is JSONObject || value is JsonDocument ||
                   value is IDictionary || value is IEnumerable;
        }

        private static bool IsNumber(object value)
        {
            return value is double || value is float || value is decimal || value is int || value is long ||
                   value is short || value is byte || value is uint || value is ulong || value is ushort || value is sbyte;
        }

        public static void Write(StringBuilder sb, object value)
        {
            // The branch order matters. string, JSONObject, JsonDocument and IDictionary are all
            // IEnumerable and must be matched before the generic array branch. Otherwise a string
            // would become an array of chars and a JsonDocument an array of its keys.
            if (value == null)
                sb.Append("null");
            else if (value is string)
                sb.Append(JsonStringEncoder.EscapeForLiteral((string)value));
            else if (value is char)
                sb.Append(JsonStringEncoder.EscapeForLiteral(value.ToString()));
            else if (value is bool)
                sb.Append((bool)value ? "true" : "false");
            else if (value is Enum)
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            else if (IsNumber(value))
                sb.Append(JsonDocument.FormatNumber(value));
            else if (value is DateTime)
                sb.Append(JsonStringEncoder.EscapeForLiteral(((DateTime)value).ToString("o", CultureInfo.InvariantCulture)));
            else if (value is JSONObject)
            {
                var obj = (JSONObject)value;
                WriteMembers(sb, obj.Keys, k => obj[k]);
            }
            else if (value is JsonDocument)
            {
                var doc = (JsonDocument)value;
                WriteMembers(sb, doc, k => doc[k]);
            }
            else if (value is IDictionary)
            {
                var dict = (IDictionary)value;
                var keys = new List<string>();
                var map = new Dictionary<string, object>();
                foreach (DictionaryEntry e in dict)
                {
                    // The keys list keeps every entry while map keeps the last value per printed
                    // key. Keys that print alike are therefore written twice, each with the last
                    // value.
                    var k = Convert.ToString(e.Key, CultureInfo.InvariantCulture);
                    keys.Add(k);
                    map[k] = e.Value;
                }
                WriteMembers(sb, keys, k => map[k]);
            }
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in (IEnumerable)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else
                throw new NotSupportedException("Cannot write a " + value.GetType().Name + " as JSON.");
        }

        private static void WriteMembers(StringBuilder sb, IEnumerable<string> keys, Func<string, object> get)
        {
            sb.Append('{');
            bool first = true;
            foreach (var key in keys)
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonStringEncoder.EscapeForLiteral(key)).Append(':');
                Write(sb, get(key));
            }
            sb.Append('}');
        }
    }

    /// <summary>Reads standard JSON text into JsonDocuments, ArrayNodes and plain values.</summary>
    internal class JsonTextReader
    {
        private readonly string _text;
        private int _pos;

        public JsonTextReader(string text)
        {
            _text = text ?? throw new ArgumentNullException("text");
        }

        public void ExpectEnd()
        {
            SkipWhitespace();
            if (_pos != _text.Length)
                throw Error("Unexpected text after the JSON value");
        }

        private FormatException Error(string message)
        {
            return new FormatException(message + " at position " + _pos + ".");
        }

        private void SkipWhitespace()
        {
            // Accepts any Unicode whitespace, not only JSON's space, tab, CR and LF.
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
                _pos++;
        }

        /// <summary>
        /// Every token read starts here, so whitespace is skipped before each token, and running
        /// out of text throws.
        /// </summary>
        private char Peek()
        {
            SkipWhitespace();
            if (_pos >= _text.Length)
                throw Error("Unexpected end of JSON text");
            return _text[_pos];
        }

        private void Expect(char c)
        {
            if (Peek() != c)
                throw Error("Expected '" + c + "'");
            _pos++;
        }

        public object ReadValue()
        {
            char c = Peek();
            switch (c)
            {
                case '{': return ReadObject();
                case '[': return ReadArray();
                case '"': return ReadString();
                case 't': return ReadWord("true", true);
                case 'f': return ReadWord("false", false);
                case 'n': return ReadWord("null", null);
                default:
                    // A number must start with '-' or a digit. A leading '+' or '.' is rejected as
                    // an unexpected character.
                    if (c == '-' || char.IsDigit(c))
                        return ReadNumber();
                    throw Error("Unexpected character '" + c + "'");
            }
        }

        private JsonDocument ReadObject()
        {
            Expect('{');
            var doc = new JsonDocument();
            // Peek has already skipped whitespace, so _pos points at the '}' being consumed.
            if (Peek() == '}')
            {
                _pos++;
                return doc;
            }
            while (true)
            {
                if (Peek() != '"')
                    throw Error("Expected a member name");
                string key = ReadString();
                Expect(':');
                // A repeated member name keeps its first position and takes the later value.
                doc[key] = ReadValue();
                char c = Peek();
                // Consumes the separator. After a trailing comma, the next pass finds '}' and
                // throws "Expected a member name".
                _pos++;
                if (c == '}')
                    return doc;
                if (c != ',')
                    throw Error("Expected ',' or '}'");
            }
        }

        private ArrayNode ReadArray()
        {
            Expect('[');
            var array = new ArrayNode();
            if (Peek() == ']')
            {
                _pos++;
                return array;
            }
            while (true)
            {
                array.Add(ReadValue());
                char c = Peek();
                // After a trailing comma, the next ReadValue finds ']' and throws "Unexpected
                // character".
                _pos++;
                if (c == ']')
                    return array;
                if (c != ',')
                    throw Error("Expected ',' or ']'");
            }
        }

        private string ReadString()
        {
            Expect('"');
            var sb = new StringBuilder();
            while (true)
            {
                // Characters inside a string are read directly, without skipping whitespace. Raw
                // control characters are kept as they are.
                if (_pos >= _text.Length)
                    throw Error("Unterminated string");
                char c = _text[_pos++];
                if (c == '"')
                    return sb.ToString();
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (_pos >= _text.Length)
                    throw Error("Unterminated string");
                char e = _text[_pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // Needs four more characters. Non-hex digits make int.Parse throw a
                        // FormatException. A surrogate pair arrives as two escapes appended one
                        // after the other.
                        if (_pos + 4 > _text.Length)
                            throw Error("Bad \\u escape");
                        sb.Append((char)int.Parse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        _pos += 4;
                        break;
                    default:
                        throw Error("Bad escape '\\" + e + "'");
                }
            }
        }

        private object ReadWord(string word, object value)
        {
            // CompareOrdinal compares at most word.Length characters, so "tru" at the end of the
            // text fails. "trueX" reads true here, and the 'X' then fails at the next separator or
            // at ExpectEnd.
            if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
                throw Error("Expected '" + word + "'");
            _pos += word.Length;
            return value;
        }

        private object ReadNumber()
        {
            int start = _pos;
            // Takes any run of these characters and lets double.TryParse decide. For example,
            // "1.5e3" gives 1500, "1-2" throws "Bad number", and "01" gives 1.
            while (_pos < _text.Length && "+-0123456789.eE".IndexOf(_text[_pos]) >= 0)
                _pos++;
            double d;
            if (!double.TryParse(_text.Substring(start, _pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw Error("Bad number");
            // Every number becomes a double, so integers above 2^53 lose precision. For example,
            // 9007199254740993 reads as 9007199254740992.
            return d;
        }
    }
}
