// Stand-in for Actipro's SyntaxEditor: the selection of an editor view (its end is the caret).
using ActiproSoftware.Text;

using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorViewSelection
    {
        private readonly EditorView view;

        public EditorViewSelection(EditorView view)
        {
            this.view = view;
        }

        public int StartOffset { get; internal set; }

        public int EndOffset { get; internal set; }

        public TextSnapshotOffset EndSnapshotOffset => new TextSnapshotOffset(view.SyntaxEditor.Document.CurrentSnapshot, EndOffset);
    }
}
