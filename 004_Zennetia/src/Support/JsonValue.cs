/*
 * Abstract base for JSON values: subclasses supply the item enumeration and formatting for a given
 * SearchPhase, while this class adds parsing, ToString and a quoted literal rendering. Parse hands
 * the text to a JsonParser and returns its result as a JsonValue. ToString formats with the shared
 * static DefaultFormat. AppendTo renders the value through AppendValue, which recurses through
 * arrays and documents and escapes strings and date-like scalars.
 */
using System;
using System.IO;
using System.Text;
using Zennetia.SyraLor;

namespace Support
{
    internal abstract class JsonValue
    {
        public abstract System.Collections.IEnumerable Items
        {
            get;
        }

        /// <summary>
        /// Static and shared by every instance; ToString reads it on each call, so changing it
        /// changes the output of all values from then on.
        /// </summary>
        public static SearchPhase DefaultFormat = SearchPhase.Searching;

        #region Abstract Methods

        public abstract string Format(SearchPhase format);

        public abstract void WriteTo(System.IO.TextWriter writer,
                                     SearchPhase format);

        #endregion Abstract Methods

        public static JsonValue Parse(string text)
        {
            var parser = new JsonParser(text);
            return (JsonValue)parser.ReadValue();
        }

        #region Methods

        public override string ToString()
        {
            return Format(DefaultFormat);
        }

        #region Nii Related Things

        /// <summary>
        /// The runtime type of the value picks the branch, and any type not listed falls through to
        /// its own ToString. Arrays and documents call back into this method for each element, so
        /// nested structures are rendered depth-first.
        /// </summary>
        private void AppendValue(StringBuilder builder, Object value)
        {
            if (value is ArrayNode)
            {
                var array = (ArrayNode)value;
                builder.Append('[');
                for (var i = 0; i < array.Count; i++)
                {
                    // A comma goes before every element except the first, so three numbers render
                    // as [1,2,3].
                    if (i > 0) builder.Append(',');
                    value = array[i];
                    AppendValue(builder, value);
                }
                builder.Append(']');
            }
            else if (value is JsonDocument)
            {
                builder.Append('{');

                // The separator starts as a space and becomes a comma after the first emitted
                // member, so two members render as "{ k1=>v1,k2=>v2}", with each key escaped.
                char c = ' ';
                var json = (JsonDocument)value;
                foreach (string s in json)
                {
                    value = json[s];
                    // Members whose value is null are dropped entirely, and because the separator
                    // only changes after a member is written, a skipped member adds no stray
                    // comma.
                    if (value != null)
                    {
                        builder.Append(c);
                        c = ',';
                        builder.Append(JsonStringEncoder.EscapeForLiteral(s));
                        builder.Append("=>");
                        AppendValue(builder, value);
                    }
                }
                builder.Append('}');
            }
            else if (value is System.String)
            {
                builder.Append(
                    JsonStringEncoder.EscapeForLiteral((string)value));
            }
            else if (value is System.Single || value is System.Double)
            {
                builder.Append(JsonDocument.FormatNumber(value));
            }
            else if (value is System.Boolean)
            {
                // Boolean.ToString yields "True" or "False"; lowercasing gives true or false.
                builder.Append(value.ToString().ToLower());
            }
            else if (value is System.DateTime)
            {
                // '#' has no meaning in a custom DateTime format string, so the result is the
                // digits yyyyMMddHHmmss between two literal # characters, then escaped as a
                // literal.
                builder.Append(JsonStringEncoder.EscapeForLiteral(((System.DateTime)value).ToString("#yyyyMMddHHmmss#"), false));
            }
            else if (value is TimeValue)
            {
                builder.Append(JsonStringEncoder.EscapeForLiteral(((TimeValue)value).Format("#HHmmss#"), false));
            }
            else if (value is Zennetia.SyraLor.Nii.JSON.Date)
            {
                builder.Append(JsonStringEncoder.EscapeForLiteral(((Zennetia.SyraLor.Nii.JSON.Date)value).Format("#yyyyMMdd#"), false));
            }
            else
            {
                builder.Append(value.ToString());
            }
        }

        /// <summary>
        /// The whole rendering is enclosed in single quotes, and the runtime type of this instance
        /// decides which branch of AppendValue it takes.
        /// </summary>
        public void AppendTo(StringBuilder builder)
        {
            builder.Append('\'');
            AppendValue(builder, this);
            builder.Append('\'');
        }

        #endregion Nii Related Things

        #endregion Methods
    }
}
