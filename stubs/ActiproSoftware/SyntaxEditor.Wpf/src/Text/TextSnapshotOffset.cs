// Stand-in for Actipro's SyntaxEditor text framework: an offset within a snapshot.
using System.Linq;

namespace ActiproSoftware.Text
{
    public struct TextSnapshotOffset
    {
        public TextSnapshotOffset(ITextSnapshot snapshot, int offset)
        {
            Snapshot = snapshot;
            Offset = offset;
        }

        public ITextSnapshot Snapshot { get; }

        public int Offset { get; }

        public bool IsDeleted => Snapshot == null || Offset > Snapshot.Length;

        public ITextSnapshotLine Line
        {
            get
            {
                int offset = Offset;
                return Snapshot.Lines.Last(l => l.StartOffset <= offset);
            }
        }

        public static implicit operator int(TextSnapshotOffset snapshotOffset) => snapshotOffset.Offset;
    }
}
