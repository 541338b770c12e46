// Stand-in for Actipro's SyntaxEditor text framework: a character reader over a text at an offset.
namespace ActiproSoftware.Text
{
    public interface ITextBufferReader
    {
        string Text { get; }

        int Offset { get; set; }

        bool IsAtEnd { get; }

        bool IsWhitespaceOnlyBeforeOnLine { get; }

        bool IsWhitespaceOnlyAfterOnLine { get; }
    }
}
