// Stand-in for Actipro's SyntaxEditor: a language service told of selection changes in an editor view.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorViewSelectionEventSink
    {
        void NotifySelectionChanged(IEditorView view, EditorViewSelectionEventArgs e);
    }
}
