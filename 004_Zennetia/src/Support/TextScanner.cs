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

        public char Peek()
        {
            return position < text.Length ? text[position] : '\0';
        }

        public char Read()
        {
            char current = Peek();
            if (position < text.Length)
                position++;
            return current;
        }
    }
}
