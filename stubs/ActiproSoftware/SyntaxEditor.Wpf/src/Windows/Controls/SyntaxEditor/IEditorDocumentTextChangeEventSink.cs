// Stand-in for Actipro's SyntaxEditor: a language service told of text changes in an editor's document.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorDocumentTextChangeEventSink
    {
        void NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e);

        void NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e);
    }
}
