using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Zennetia.SyraLor.Internal
{
    /// <summary>
    /// The GeoStream wire format: JSON where objects of [JSONSerializable] classes carry their
    /// [Serialize] members and, in the typed formats (Full, Nii), a "_class" member naming the
    /// class so the other side can rebuild it. Deserializing runs in stages: the Quick stage
    /// rebuilds only classes marked DeserializeStage = Quick (the request envelope) and leaves
    /// the others null; the Full stage rebuilds everything.
    /// </summary>
    public class InternalJSONFormatter
    {
        public enum JSONFormat
        {
            /// <summary>Plain JSON without class names.</summary>
            Normal,
            /// <summary>JSON with a "_class" member on every serializable object.</summary>
            Full,
            /// <summary>Plain JSON.</summary>
            JSON,
            /// <summary>The typed form, as Full.</summary>
            Nii,
            /// <summary>Plain JSON.</summary>
            StandardJSON
        }

        internal const string ClassMember = "_class";

        public static readonly Version v4_8 = new Version(4, 8, 0, 0);
        public static readonly Version CurrentVersion = typeof(InternalJSONFormatter).Assembly.GetName().Version;

        /// <summary>The client's library version; members outside their version range are left out.</summary>
        public Version ClientVersion { get; set; }

        /// <summary>Members with an OnlyIf mode are written only when it matches this mode.</summary>
        public GeoStreamMode GeoStreamMode { get; set; }

        /// <summary>
        /// Shared by all formatters and threads; FindType only touches it under typesLock.
        /// </summary>
        private static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        private static readonly object typesLock = new object();

        /// <summary>Reads JSON text; an object becomes a JSONObject.</summary>
        public static class JSONTokenizer
        {
            public static object Tokenize(string text)
            {
                // An object becomes a JSONObject here, unlike the instance Tokenize, which gives a
                // Dictionary; Deserialize would pass a JSONObject through unchanged.
                if (text.TrimStart().StartsWith("{", StringComparison.Ordinal))
                {
                    return new JSONObject(new JsonDocument(text));
                }
                return new InternalJSONFormatter().Tokenize(text);
            }

            public static object Tokenize(Stream stream)
            {
                // A byte-order mark in the stream overrides the UTF-8 default.
                using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                {
                    return Tokenize(reader.ReadToEnd());
                }
            }
        }

        #region Reading

        /// <summary>Reads the JSON text of the stream into a tree for Deserialize.</summary>
        public object Tokenize(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096))
            {
                return Tokenize(reader.ReadToEnd());
            }
        }

        public object Tokenize(string text)
        {
            int pos = 0;
            object value = ParseValue(text, ref pos);
            SkipBlanks(text, ref pos);
            // Anything but whitespace after the first value is rejected, so two values back to
            // back fail instead of the second being dropped.
            if (pos < text.Length)
            {
                throw new FormatException(string.Format("Unexpected '{0}' after the JSON value at {1}", text[pos], pos));
            }
            return value;
        }

        public object Deserialize(Stream stream)
        {
            return Deserialize(Tokenize(stream), JSONDeserializeStage.Full);
        }

        /// <summary>Rebuilds the objects of a tree made by Tokenize.</summary>
        public object Deserialize(object tokens, JSONDeserializeStage stage)
        {
            // An object target lets a "_class" member decide the type of the root.
            return ToObject(tokens, typeof(object), stage);
        }

        private static void SkipBlanks(string text, ref int pos)
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        private static object ParseValue(string text, ref int pos)
        {
            SkipBlanks(text, ref pos);
            if (pos >= text.Length) throw new FormatException("Unexpected end of JSON text");
            char c = text[pos];
            switch (c)
            {
                case '{':
                {
                    var members = new Dictionary<string, object>();
                    pos++;
                    SkipBlanks(text, ref pos);
                    // The empty object is handled before the loop, because the loop always expects
                    // a member name.
                    if (pos < text.Length && text[pos] == '}') { pos++; return members; }
                    for (;;)
                    {
                        SkipBlanks(text, ref pos);
                        string name = ParseString(text, ref pos);
                        SkipBlanks(text, ref pos);
                        Expect(text, ref pos, ':');
                        // A repeated member name keeps its last value.
                        members[name] = ParseValue(text, ref pos);
                        SkipBlanks(text, ref pos);
                        // A comma directly before '}' fails, as the loop then requires a string.
                        if (pos < text.Length && text[pos] == ',') { pos++; continue; }
                        Expect(text, ref pos, '}');
                        return members;
                    }
                }
                case '[':
                {
                    var items = new List<object>();
                    pos++;
                    SkipBlanks(text, ref pos);
                    if (pos < text.Length && text[pos] == ']') { pos++; return items; }
                    for (;;)
                    {
                        items.Add(ParseValue(text, ref pos));
                        SkipBlanks(text, ref pos);
                        if (pos < text.Length && text[pos] == ',') { pos++; continue; }
                        Expect(text, ref pos, ']');
                        return items;
                    }
                }
                case '"':
                // Single-quoted strings are accepted as well as double-quoted ones.
                case '\'':
                    return ParseString(text, ref pos);
                default:
                    // Keywords match by prefix only; a character following one, as in "trueX", is
                    // left for the caller, which then fails on it.
                    if (Word(text, ref pos, "true")) return true;
                    if (Word(text, ref pos, "false")) return false;
                    if (Word(text, ref pos, "null")) return null;
                    return ParseNumber(text, ref pos);
            }
        }

        private static bool Word(string text, ref int pos, string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0) return false;
            pos += word.Length;
            return true;
        }

        private static void Expect(string text, ref int pos, char c)
        {
            if (pos >= text.Length || text[pos] != c)
            {
                throw new FormatException(string.Format("'{0}' expected at {1}", c, pos));
            }
            pos++;
        }

        private static object ParseNumber(string text, ref int pos)
        {
            int start = pos;
            while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0) pos++;
            string number = text.Substring(start, pos - start);
            // An empty run means the character cannot start any JSON value.
            if (number.Length == 0) throw new FormatException(string.Format("Unexpected '{0}' at {1}", text[start], start));
            int i;
            // Integers come back as int when they fit, else long, else double, e.g. 3000000000 is
            // a long and 1e3 a double; malformed runs such as "1-2" make double.Parse throw.
            if (int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            long l;
            if (long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string ParseString(string text, ref int pos)
        {
            if (pos >= text.Length || (text[pos] != '"' && text[pos] != '\''))
            {
                throw new FormatException(string.Format("String expected at {0}", pos));
            }
            char quote = text[pos++];
            var sb = new StringBuilder();
            // Only the opening quote closes the string, so the other quote character is plain text
            // inside it.
            while (pos < text.Length && text[pos] != quote)
            {
                char c = text[pos++];
                if (c != '\\') { sb.Append(c); continue; }
                // A backslash at the very end stops the loop, and Expect then throws for the
                // missing closing quote.
                if (pos >= text.Length) break;
                char e = text[pos++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // Fewer than four characters left makes Substring throw
                        // ArgumentOutOfRangeException; non-hex digits throw FormatException.
                        sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    // Any other escaped character, such as a quote, backslash or '/', stands for
                    // itself.
                    default: sb.Append(e); break;
                }
            }
            Expect(text, ref pos, quote);
            return sb.ToString();
        }

        private object ToObject(object token, Type target, JSONDeserializeStage stage)
        {
            if (token == null)
            {
                // JSON null becomes the default of a non-nullable value type, e.g. 0 for int, so
                // it can be stored in such a member.
                return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
            }

            var members = token as Dictionary<string, object>;
            if (members != null)
            {
                Type type = target;
                object className;
                // A string "_class" overrides the declared target; an unknown name throws rather
                // than falling back to the declared type.
                if (members.TryGetValue(ClassMember, out className) && className is string)
                {
                    Type named = FindType((string)className);
                    if (named == null) throw new SerializationException(string.Format("Unknown class '{0}'", className));
                    type = named;
                }
                JSONSerializableAttribute attribute = GetSerializable(type);
                if (attribute != null)
                {
                    // Below the class's DeserializeStage the object is left null, so a Quick pass
                    // rebuilds only the envelope.
                    if (stage < attribute.DeserializeStage) return null;
                    return ToSerializable(members, type, stage);
                }
                // Only Dictionary<string, V> targets get typed values; any other target gets a
                // Dictionary<string, object>, "_class" entry included.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && type.GetGenericArguments()[0] == typeof(string))
                {
                    var dictionary = (IDictionary)Activator.CreateInstance(type);
                    Type valueType = type.GetGenericArguments()[1];
                    foreach (var pair in members) dictionary[pair.Key] = ToObject(pair.Value, valueType, stage);
                    return dictionary;
                }
                var plain = new Dictionary<string, object>();
                foreach (var pair in members) plain[pair.Key] = ToObject(pair.Value, typeof(object), stage);
                return plain;
            }

            var items = token as List<object>;
            if (items != null)
            {
                // The element type comes from an array target or a one-argument generic such as
                // List<T>; otherwise it is object.
                Type elementType = target.IsArray ? target.GetElementType()
                    : target.IsGenericType && target.GetGenericArguments().Length == 1 ? target.GetGenericArguments()[0]
                    : typeof(object);
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(ToObject(items[i], elementType, stage), i);
                // A T[] also satisfies object and interfaces like IList<T> or IEnumerable<T>; only
                // List<T> needs a copy.
                if (target.IsArray || target == typeof(object) || target.IsAssignableFrom(array.GetType())) return array;
                if (target.IsGenericType && target.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(target);
                    foreach (object item in array) list.Add(item);
                    return list;
                }
                return array;
            }

            return ConvertScalar(token, target);
        }

        private static object ConvertScalar(object value, Type target)
        {
            Type type = Nullable.GetUnderlyingType(target) ?? target;
            // Values already of the target type, or any value for an object target, pass through
            // unconverted.
            if (type == typeof(object) || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum)
            {
                // Enums are read from a name (case-insensitive) or from a number, matching either
                // form Write produces.
                return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            // Write sends a TimeSpan as ticks, but a string form is also accepted.
            if (type == typeof(TimeSpan)) return value is string ? TimeSpan.Parse((string)value, CultureInfo.InvariantCulture) : new TimeSpan(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type == typeof(DateTime)) return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(Guid)) return new Guid((string)value);
            if (type == typeof(Version)) return new Version((string)value);
            // Covers number conversions such as an int token into a long member; out-of-range
            // values throw OverflowException.
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new SerializationException(string.Format("Can not read a {0} as {1}", value.GetType().Name, target.Name));
        }

        private object ToSerializable(Dictionary<string, object> members, Type type, JSONDeserializeStage stage)
        {
            // A parameterless constructor, even a private one, runs field initializers; without
            // one the object starts uninitialized, so absent members keep their type's default.
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object instance = constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
            foreach (SerializedMember member in GetMembers(type))
            {
                object token;
                if (!members.TryGetValue(member.Name, out token))
                {
                    continue;
                }
                member.SetValue(instance, ToObject(token, member.Type, stage));
            }
            return instance;
        }

        #endregion

        #region Writing

        /// <summary>Writes the value as JSON (UTF-8) to the stream, leaving the stream open.</summary>
        public void Serialize(Stream stream, object value, JSONFormat format)
        {
            // UTF8Encoding(false) writes no byte-order mark.
            byte[] bytes = new UTF8Encoding(false).GetBytes(Serialize(value, format));
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        public string Serialize(object value, JSONFormat format)
        {
            var sb = new StringBuilder();
            Write(sb, value, format == JSONFormat.Full || format == JSONFormat.Nii, 0);
            return sb.ToString();
        }

        private void Write(StringBuilder sb, object value, bool typed, int depth)
        {
            // The 64-level limit turns a cyclic object graph into a SerializationException instead
            // of unbounded recursion.
            if (depth > 64) throw new SerializationException("Object graph too deep to serialize");
            if (value == null) { sb.Append("null"); return; }

            Type type = value.GetType();
            // Guid and Version go out as their ToString text, the form ConvertScalar parses back.
            if (value is string || value is char || value is Guid || value is Version) { WriteString(sb, value.ToString()); return; }
            if (value is bool) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type.IsEnum)
            {
                // Enums are written by name unless the enum type carries [JSONSerializeAsInt].
                if (type.IsDefined(typeof(JSONSerializeAsInt), false)) sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                else WriteString(sb, value.ToString());
                return;
            }
            if (value is double || value is float)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // NaN and infinities have no JSON form and go out as null; "R" keeps enough digits
                // to read the same double back.
                sb.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : d.ToString("R", CultureInfo.InvariantCulture));
                return;
            }
            // This comes after the bool and char checks, which are primitive too and would
            // otherwise come out as "True" or a bare character.
            if (value is decimal || type.IsPrimitive) { sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            // Round-trip format "o"; ConvertScalar parses with RoundtripKind, so the Kind
            // survives.
            if (value is DateTime) { WriteString(sb, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture)); return; }
            // Ticks, e.g. one second is written as 10000000.
            if (value is TimeSpan) { sb.Append(((TimeSpan)value).Ticks.ToString(CultureInfo.InvariantCulture)); return; }
            // The other JSONFormatter writes it and is not given the typed flag.
            if (value is JSONObject) { sb.Append(Zennetia.SyraLor.Serialization.JSONFormatter.Serialize((JSONObject)value)); return; }

            // Serializable classes are checked before IDictionary and IEnumerable, so a
            // [JSONSerializable] collection is written as an object of its members.
            JSONSerializableAttribute attribute = GetSerializable(type);
            if (attribute != null)
            {
                sb.Append('{');
                bool first = true;
                if (typed)
                {
                    WriteString(sb, ClassMember);
                    sb.Append(':');
                    // SerializeAs, when set, replaces the full type name; FindType accepts either.
                    WriteString(sb, string.IsNullOrEmpty(attribute.SerializeAs) ? type.FullName : attribute.SerializeAs);
                    first = false;
                }
                foreach (SerializedMember member in GetMembers(type))
                {
                    // Members outside the client's version range or mode are left out entirely,
                    // not written as null.
                    if (!member.AppliesTo(ClientVersion, GeoStreamMode)) continue;
                    object memberValue = member.GetValue(value);
                    // Only optional members are dropped when null; required ones are written as
                    // null.
                    if (memberValue == null && member.Optional) continue;
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, member.Name);
                    sb.Append(':');
                    Write(sb, memberValue, typed, depth + 1);
                }
                sb.Append('}');
                return;
            }

            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    // Keys become strings, so keys of other types do not keep their type when read
                    // back.
                    WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    Write(sb, entry.Value, typed, depth + 1);
                }
                sb.Append('}');
                return;
            }

            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in enumerable)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, item, typed, depth + 1);
                }
                sb.Append(']');
                return;
            }

            var exception = value as Exception;
            if (exception != null)
            {
                // Only the message is sent; the exception's type and stack trace are not.
                sb.Append("{\"Message\":");
                WriteString(sb, exception.Message);
                sb.Append('}');
                return;
            }

            WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static void WriteString(StringBuilder sb, string text)
        {
            sb.Append(JsonStringEncoder.EscapeForLiteral(text));
        }

        #endregion

        #region Types and members

        private static JSONSerializableAttribute GetSerializable(Type type)
        {
            return (JSONSerializableAttribute)Attribute.GetCustomAttribute(type, typeof(JSONSerializableAttribute), false);
        }

        /// <summary>Finds a [JSONSerializable] class by its full name, its SerializeAs name or its short name.</summary>
        private static Type FindType(string name)
        {
            lock (typesLock)
            {
                Type type;
                if (typesByName.TryGetValue(name, out type)) return type;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                    foreach (Type candidate in types)
                    {
                        if (candidate == null) continue;
                        JSONSerializableAttribute attribute = GetSerializable(candidate);
                        if (attribute == null) continue;
                        // A full-name or SerializeAs match is exact and ends the search; the first
                        // short-name match is kept only until an exact one turns up.
                        if (candidate.FullName == name || attribute.SerializeAs == name || (type == null && candidate.Name == name))
                        {
                            type = candidate;
                            if (candidate.FullName == name || attribute.SerializeAs == name) break;
                        }
                    }
                    // Assemblies are scanned on past a short-name match, because a later exact
                    // match replaces it.
                    if (type != null && (type.FullName == name || GetSerializable(type).SerializeAs == name)) break;
                }
                // Names that match nothing are not cached, so each lookup of an unknown name scans
                // every loaded assembly again.
                if (type != null) typesByName[name] = type;
                return type;
            }
        }

        private class SerializedMember
        {
            public string Name;
            public Type Type;
            public bool Optional;
            public SerializeAttribute Attribute;
            public FieldInfo Field;
            public PropertyInfo Property;

            public object GetValue(object instance)
            {
                return Field != null ? Field.GetValue(instance) : Property.GetValue(instance, null);
            }

            public void SetValue(object instance, object value)
            {
                if (Field != null) Field.SetValue(instance, value);
                else if (Property.CanWrite) Property.SetValue(instance, value, null);
            }

            public bool AppliesTo(Version clientVersion, GeoStreamMode mode)
            {
                // A null ClientVersion applies no version filter; the range includes its start
                // version and excludes its stop version.
                if (clientVersion != null && (clientVersion < Attribute.m_StartAtVersion || clientVersion >= Attribute.m_StopAtVersion)) return false;
                // OnlyIf is a flag set; the member applies when it shares any flag with the
                // current mode.
                return Attribute.OnlyIf == GeoStreamMode.NotSpecified || (Attribute.OnlyIf & mode) != 0;
            }
        }

        private static readonly Dictionary<Type, List<SerializedMember>> membersByType = new Dictionary<Type, List<SerializedMember>>();

        private static List<SerializedMember> GetMembers(Type type)
        {
            // Each type's list is built once and then shared by all callers and threads.
            lock (membersByType)
            {
                List<SerializedMember> members;
                if (membersByType.TryGetValue(type, out members)) return members;
                members = new List<SerializedMember>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                // Walks from the type itself down through its bases, and DeclaredOnly makes each
                // level list only its own members.
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MemberInfo info in t.GetMembers(flags | BindingFlags.DeclaredOnly))
                    {
                        var attribute = (SerializeAttribute)System.Attribute.GetCustomAttribute(info, typeof(SerializeAttribute), true);
                        if (attribute == null) continue;
                        var member = new SerializedMember
                        {
                            Name = string.IsNullOrEmpty(attribute.SerializeAs) ? info.Name : attribute.SerializeAs,
                            Optional = info.IsDefined(typeof(OptionalMemberAttribute), true),
                            Attribute = attribute,
                            Field = info as FieldInfo,
                            Property = info as PropertyInfo
                        };
                        // Only fields and properties hold values; [Serialize] on other members is
                        // ignored.
                        if (member.Field == null && member.Property == null) continue;
                        member.Type = member.Field != null ? member.Field.FieldType : member.Property.PropertyType;
                        // Names already taken by a more derived class win, so a member redeclared
                        // in a subclass replaces the base one.
                        if (members.Exists(m => m.Name == member.Name)) continue;
                        members.Add(member);
                    }
                }
                membersByType[type] = members;
                return members;
            }
        }

        #endregion
    }
}
