// Stand-in for Actipro's SyntaxEditor text framework: a range of a snapshot.
using System.Linq;

namespace ActiproSoftware.Text
{
    public struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset)
        {
            Snapshot = snapshot;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public ITextSnapshot Snapshot { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public int Length => EndOffset - StartOffset;

        public ITextSnapshotLine StartLine
        {
            get
            {
                int offset = StartOffset;
                return Snapshot.Lines.Last(l => l.StartOffset <= offset);
            }
        }
    }
}
