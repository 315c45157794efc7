/*
 * Turns loosely JSON-shaped text into nested objects: arrays become List<object>, objects become
 * Dictionary<string, object>, and every other value stays a raw string token. Parse creates one
 * parser over a TextScanner, and the private methods recurse through it, all sharing that
 * scanner's position and treating a peeked '\0' as end of input. Quotes get no special handling,
 * but a parenthesised group inside a token is kept whole, commas and brackets included.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support {
    internal class JsonParser
    {
        private TextScanner scanner;

        /// <summary>
        /// After the one value, only whitespace may remain; any trailing text throws
        /// FormatException.
        /// </summary>
        public static object Parse(string text)
        {
            TextScanner textScanner = new TextScanner(text);
            JsonParser parser = new JsonParser() {
                scanner = textScanner
            };
            object result = parser.ParseValue();
            parser.SkipWhitespace();
            if (textScanner.Peek() != 0)
                throw new FormatException();

            return result;
        }

        private object ParseValue()
        {
            SkipWhitespace();
            if (this.scanner.Peek() == '[')
                return this.ParseArray();
            if (this.scanner.Peek() == '{')
                return this.ParseObject();
            return this.ParseToken();
        }

        private List<object> ParseArray()
        {
            // Consumes '['. ParseToken stops at ']' without reading it, so "[]" yields a list
            // holding one empty string.
            this.scanner.Read();
            List<object> items = new List<object>();
            do
            {
                object item = this.ParseValue();
                items.Add(item);
                SkipWhitespace();
                if (this.scanner.Peek() == ']')
                {
                    this.scanner.Read();
                    return items;
                }
                else if (this.scanner.Peek() != ',')
                {
                    throw new FormatException();
                }
                this.scanner.Read();
            } while (true);
        }

        private Dictionary<string, object> ParseObject()
        {
            this.scanner.Read();
            Dictionary<string, object> members = new Dictionary<string, object>();
            do
            {
                SkipWhitespace();
                StringBuilder key = new StringBuilder();
                // A key is the raw text before whitespace, ':', '{' or end, so "\"a\": 1" gives a
                // key with its quotes kept. An empty object such as "{}" throws because no ':' is
                // ever found.
                while (!char.IsWhiteSpace(this.scanner.Peek()) && this.scanner.Peek() != ':' && this.scanner.Peek() != '\0' && this.scanner.Peek() != '{')
                {
                    key.Append(this.scanner.Read());
                }
                SkipWhitespace();
                if (this.scanner.Peek() != ':')
                {
                    throw new FormatException();
                }
                this.scanner.Read();
                object value = this.ParseValue();
                // A repeated key overwrites the earlier value.
                members[key.ToString()] = value;
                SkipWhitespace();
                if (this.scanner.Peek() == '}')
                {
                    this.scanner.Read();
                    return members;
                }
                else
                if (this.scanner.Peek() != ',')
                {
                    throw new FormatException();
                }
                this.scanner.Read();
            } while (true);
        }

        private string ParseToken()
        {
            StringBuilder token = new StringBuilder();
            // Stops without consuming a closing bracket or comma, which leaves it for the caller.
            // Whitespace inside or after a token is kept, so "1 }" yields "1 ".
            while (this.scanner.Peek() != '\0' && this.scanner.Peek() != ')' && this.scanner.Peek() != ']' && this.scanner.Peek() != '}' && this.scanner.Peek() != ',')
            {
                char character = this.scanner.Read();
                token.Append(character);
                if (character == '(')
                {
                    token.Append(ReadEnclosed(')'));
                }
            }
            return token.ToString();
        }

        private string ReadEnclosed(char terminator)
        {
            StringBuilder enclosed = new StringBuilder();
            // Traced on "f(a,b)": the tokens "a" and "b" are appended, the bare ',' between them
            // is copied, and the ')' appended after the loop completes "f(a,b)". An empty part at
            // anything other than ',', such as ']' or end of input, throws.
            while (this.scanner.Peek() != terminator)
            {
                string part = ParseToken();
                if (!string.IsNullOrEmpty(part))
                {
                    enclosed.Append(part);
                }
                else
                if (this.scanner.Peek() == ',')
                {
                    enclosed.Append(this.scanner.Read());
                }
                else
                {
                    throw new FormatException();
                }
            }
            enclosed.Append(this.scanner.Read());
            return enclosed.ToString();
        }

        private void SkipWhitespace()
        {
            while (char.IsWhiteSpace(this.scanner.Peek()))
            {
                this.scanner.Read();
            }
        }
    }
}
