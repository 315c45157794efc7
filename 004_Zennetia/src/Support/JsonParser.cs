using System;
using System.Collections.Generic;
using System.Text;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Geocoding;

namespace Support {
    /// <summary>
    /// Parses loosely formatted text. Bracketed lists become List&lt;object&gt; and braced maps
    /// become Dictionary&lt;string, object&gt;. Everything else comes back as a raw string token,
    /// with no unquoting or number conversion.
    /// </summary>
    internal class JsonParser
    {
        private TextScanner scanner;

        public static object Parse(string text)
        {
            TextScanner textScanner = new TextScanner(text);
            JsonParser parser = new JsonParser() {
                scanner = textScanner
            };
            object result = parser.ParseValue();
            parser.SkipWhitespace();
            // Anything left after the value and trailing whitespace, other than '\0', rejects the
            // whole input with FormatException.
            if (textScanner.cfbe620953e5db40759bed967af37249c() != 0)
                throw new FormatException();

            return result;
        }

        private object ParseValue()
        {
            SkipWhitespace();
            // Only '[' and '{' open containers. Every other character, including a quote, is read
            // by ParseToken.
            if (this.scanner.cfbe620953e5db40759bed967af37249c() == '[')
                return this.ParseArray();
            if (this.scanner.cfbe620953e5db40759bed967af37249c() == '{')
                return this.ParseObject();
            return this.ParseToken();
        }

        private List<object> ParseArray()
        {
            this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
            List<object> items = new List<object>();
            // "[]" does not give an empty list. The first ParseValue returns an empty token, so
            // the result holds one empty string.
            do
            {
                object item = this.ParseValue();
                items.Add(item);
                SkipWhitespace();
                if (this.scanner.cfbe620953e5db40759bed967af37249c() == ']')
                {
                    this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
                    return items;
                }
                else if (this.scanner.cfbe620953e5db40759bed967af37249c() != ',')
                {
                    throw new FormatException();
                }
                this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
            } while (true);
        }

        private Dictionary<string, object> ParseObject()
        {
            this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
            Dictionary<string, object> members = new Dictionary<string, object>();
            do
            {
                SkipWhitespace();
                StringBuilder key = new StringBuilder();
                // Keys are unquoted and end at whitespace, ':', '{' or '\0'. An empty key is
                // accepted, and a repeated key keeps its last value.
                while (!char.IsWhiteSpace(this.scanner.cfbe620953e5db40759bed967af37249c()) && this.scanner.cfbe620953e5db40759bed967af37249c() != ':' && this.scanner.cfbe620953e5db40759bed967af37249c() != '\0' && this.scanner.cfbe620953e5db40759bed967af37249c() != '{')
                {
                    key.Append(this.scanner.ca989bad97c91fad6c1a94d8add9d4eee());
                }
                SkipWhitespace();
                if (this.scanner.cfbe620953e5db40759bed967af37249c() != ':')
                {
                    throw new FormatException();
                }
                this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
                object value = this.ParseValue();
                members[key.ToString()] = value;
                SkipWhitespace();
                if (this.scanner.cfbe620953e5db40759bed967af37249c() == '}')
                {
                    this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
                    return members;
                }
                else
                if (this.scanner.cfbe620953e5db40759bed967af37249c() != ',')
                {
                    throw new FormatException();
                }
                this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
            } while (true);
        }

        private string ParseToken()
        {
            StringBuilder token = new StringBuilder();
            // Tokens stop at ')', ']', '}', ',' or '\0' but not at whitespace, so "a b" stays one
            // token and inner spaces are kept.
            while (this.scanner.cfbe620953e5db40759bed967af37249c() != '\0' && this.scanner.cfbe620953e5db40759bed967af37249c() != ')' && this.scanner.cfbe620953e5db40759bed967af37249c() != ']' && this.scanner.cfbe620953e5db40759bed967af37249c() != '}' && this.scanner.cfbe620953e5db40759bed967af37249c() != ',')
            {
                char character = this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
                token.Append(character);
                // A '(' pulls in everything up to its closing ')', so commas inside parentheses do
                // not split the token: "f(a,b)" is one value.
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
            // Nested parentheses recurse through ParseToken. An empty part is allowed only at a
            // comma, so text ending before the terminator throws.
            while (this.scanner.cfbe620953e5db40759bed967af37249c() != terminator)
            {
                string part = ParseToken();
                if (!string.IsNullOrEmpty(part))
                {
                    enclosed.Append(part);
                }
                else
                if (this.scanner.cfbe620953e5db40759bed967af37249c() == ',')
                {
                    enclosed.Append(this.scanner.ca989bad97c91fad6c1a94d8add9d4eee());
                }
                else
                {
                    throw new FormatException();
                }
            }
            // The terminator is appended so the token keeps its closing ')'.
            enclosed.Append(this.scanner.ca989bad97c91fad6c1a94d8add9d4eee());
            return enclosed.ToString();
        }

        private void SkipWhitespace()
        {
            while (char.IsWhiteSpace(this.scanner.cfbe620953e5db40759bed967af37249c()))
            {
                this.scanner.ca989bad97c91fad6c1a94d8add9d4eee();
            }
        }
    }
}
