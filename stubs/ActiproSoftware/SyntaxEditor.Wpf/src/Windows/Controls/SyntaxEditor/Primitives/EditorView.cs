// Stand-in for Actipro's SyntaxEditor: the editor's view element (the element key input comes from); its reader starts at the caret.
using System.Windows;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives
{
    public class EditorView : FrameworkElement, IEditorView
    {
        public EditorView(SyntaxEditor syntaxEditor)
        {
            SyntaxEditor = syntaxEditor;
            Selection = new EditorViewSelection(this);
            Scroller = new EditorViewScroller(this);
        }

        public SyntaxEditor SyntaxEditor { get; }

        public EditorViewSelection Selection { get; }

        public EditorViewScroller Scroller { get; }

        public ITextSnapshotReader GetReader()
        {
            return SyntaxEditor.Document.CurrentSnapshot.GetReader(Selection.EndOffset);
        }
    }
}
