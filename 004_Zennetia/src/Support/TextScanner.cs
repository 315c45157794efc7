namespace Support
{
    /// <summary>
    /// Reads a string one character at a time for JsonParser: the first member looks at the
    /// current character, the second takes it and moves on. Past the end both give '\0'.
    /// </summary>
    internal class TextScanner
    {
        private readonly string text;
        private int position;

        public TextScanner(string text)
        {
            this.text = text ?? string.Empty;
        }

        public char cfbe620953e5db40759bed967af37249c()
        {
            return position < text.Length ? text[position] : '\0';
        }

        public char ca989bad97c91fad6c1a94d8add9d4eee()
        {
            char current = cfbe620953e5db40759bed967af37249c();
            if (position < text.Length)
                position++;
            return current;
        }
    }
}
