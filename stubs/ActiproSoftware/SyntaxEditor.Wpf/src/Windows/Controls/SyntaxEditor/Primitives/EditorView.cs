// Stand-in for Actipro's SyntaxEditor: the editor's view, the text box in the editor's template that shows and takes the text (key input comes from it); its reader starts at the caret.
using System.Windows.Controls;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives
{
    public class EditorView : TextBox, IEditorView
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
