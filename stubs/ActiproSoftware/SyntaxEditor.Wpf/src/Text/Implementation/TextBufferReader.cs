// Stand-in for Actipro's SyntaxEditor text framework: the character reader over a text.
namespace ActiproSoftware.Text.Implementation
{
    public class TextBufferReader : ITextBufferReader
    {
        public TextBufferReader(string text, int offset)
        {
            Text = text ?? string.Empty;
            Offset = offset;
        }

        public string Text { get; }

        public int Offset { get; set; }

        public bool IsAtEnd => Offset >= Text.Length;

        public bool IsWhitespaceOnlyBeforeOnLine
        {
            get
            {
                for (int i = Offset - 1; i >= 0 && Text[i] != '\n'; i--)
                    if (!char.IsWhiteSpace(Text[i]))
                        return false;
                return true;
            }
        }

        public bool IsWhitespaceOnlyAfterOnLine
        {
            get
            {
                for (int i = Offset; i < Text.Length && Text[i] != '\n'; i++)
                    if (!char.IsWhiteSpace(Text[i]))
                        return false;
                return true;
            }
        }
    }
}
