// Stand-in for Actipro's SyntaxEditor: a view of an editor's document.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorView
    {
        SyntaxEditor SyntaxEditor { get; }

        EditorViewSelection Selection { get; }

        EditorViewScroller Scroller { get; }

        ITextSnapshotReader GetReader();
    }
}
