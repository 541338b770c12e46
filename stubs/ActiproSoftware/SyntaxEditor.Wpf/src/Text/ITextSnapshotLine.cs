// Stand-in for Actipro's SyntaxEditor text framework: a line of a snapshot; setting its indent re-indents the line in the document.
namespace ActiproSoftware.Text
{
    public interface ITextSnapshotLine
    {
        ITextSnapshot Snapshot { get; }

        int Index { get; }

        int StartOffset { get; }

        int EndOffset { get; }

        int FirstNonWhitespaceCharacterOffset { get; }

        int IndentAmount { get; set; }
    }
}
