// Stand-in for Actipro's SyntaxEditor text framework: a line of a snapshot (its indent counts tabs by the document's tab size).
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text.Implementation
{
    public class TextSnapshotLine : ITextSnapshotLine
    {
        public TextSnapshotLine(ITextSnapshot snapshot, int index, int startOffset, int endOffset)
        {
            Snapshot = snapshot;
            Index = index;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public ITextSnapshot Snapshot { get; }

        public int Index { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public int FirstNonWhitespaceCharacterOffset
        {
            get
            {
                int offset = StartOffset;
                while (offset < EndOffset && char.IsWhiteSpace(Snapshot.Text[offset]))
                    offset++;
                return offset;
            }
        }

        private ICodeDocument CodeDocument => Snapshot.Document as ICodeDocument;

        public int IndentAmount
        {
            get
            {
                int tabSize = CodeDocument?.TabSize ?? 4;
                int amount = 0;
                for (int offset = StartOffset; offset < EndOffset; offset++)
                {
                    char c = Snapshot.Text[offset];
                    if (c == '\t')
                        amount += tabSize - amount % tabSize;
                    else if (c == ' ')
                        amount++;
                    else
                        break;
                }
                return amount;
            }
            set
            {
                var document = CodeDocument;
                if (document == null)
                    return;
                var change = document.CreateTextChange(TextChangeTypes.Indent, new TextChangeOptions());
                change.ReplaceText(new TextRange(StartOffset, FirstNonWhitespaceCharacterOffset), StringHelper.GetIndentText(document.AutoConvertTabsToSpaces, document.TabSize, value));
                change.Apply();
            }
        }
    }
}
