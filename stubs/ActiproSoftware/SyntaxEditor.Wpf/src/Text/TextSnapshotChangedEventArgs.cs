// Stand-in for Actipro's SyntaxEditor text framework: a document's text changed from one snapshot to another.
using System;

namespace ActiproSoftware.Text
{
    public class TextSnapshotChangedEventArgs : EventArgs
    {
        public TextSnapshotChangedEventArgs(ITextSnapshot oldSnapshot, ITextSnapshot newSnapshot, string changeType, string typedText)
        {
            OldSnapshot = oldSnapshot;
            NewSnapshot = newSnapshot;
            ChangeType = changeType;
            TypedText = typedText;
        }

        public ITextSnapshot OldSnapshot { get; }

        public ITextSnapshot NewSnapshot { get; }

        public string ChangeType { get; }

        public string TypedText { get; }

        /// <summary>The range of the new snapshot between the text both snapshots share at their start and at their end.</summary>
        public TextSnapshotRange ChangedSnapshotRange
        {
            get
            {
                string oldText = OldSnapshot?.Text ?? string.Empty, newText = NewSnapshot.Text;
                int start = 0;
                while (start < oldText.Length && start < newText.Length && oldText[start] == newText[start])
                    start++;
                int end = 0;
                while (end < oldText.Length - start && end < newText.Length - start && oldText[oldText.Length - 1 - end] == newText[newText.Length - 1 - end])
                    end++;
                return new TextSnapshotRange(NewSnapshot, start, newText.Length - end);
            }
        }
    }
}
