// Stand-in for Actipro's SyntaxEditor text framework: a range of offsets.
namespace ActiproSoftware.Text
{
    public struct TextRange
    {
        public TextRange(int offset) : this(offset, offset)
        {
        }

        public TextRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; }

        public int EndOffset { get; }
    }
}
