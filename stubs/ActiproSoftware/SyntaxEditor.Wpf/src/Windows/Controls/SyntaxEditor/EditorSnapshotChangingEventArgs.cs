// Stand-in for Actipro's SyntaxEditor: an editor's document text is about to change.
using System;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorSnapshotChangingEventArgs : EventArgs
    {
        public EditorSnapshotChangingEventArgs(ITextSnapshot snapshot, string typedText)
        {
            Snapshot = snapshot;
            TypedText = typedText;
        }

        public ITextSnapshot Snapshot { get; }

        public string TypedText { get; }

        public bool Cancel { get; set; }
    }
}
