// Stand-in for Actipro's SyntaxEditor: an indent provider for languages with block delimiters; after a line break it indents the new line.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation
{
    public class DelimiterIndentProvider : IIndentProvider, IEditorDocumentTextChangeEventSink
    {
        public int OpenCurlyBraceTokenId { get; set; }

        public int CloseCurlyBraceTokenId { get; set; }

        public virtual IndentMode Mode => IndentMode.Block;

        /// <summary>Block indent: the indent of the line before.</summary>
        public virtual int GetIndentAmount(TextSnapshotOffset snapshotOffset, int defaultAmount)
        {
            return defaultAmount;
        }

        void IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanging(SyntaxEditor editor, EditorSnapshotChangingEventArgs e)
        {
        }

        void IEditorDocumentTextChangeEventSink.NotifyDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
        {
            OnDocumentTextChanged(editor, e);
        }

        protected virtual void OnDocumentTextChanged(SyntaxEditor editor, EditorSnapshotChangedEventArgs e)
        {
            if (Mode == IndentMode.None || (e.TypedText != "\n" && e.TypedText != "\r\n"))
                return;
            var snapshot = e.NewSnapshot;
            var line = new TextSnapshotOffset(snapshot, e.ChangedSnapshotRange.EndOffset).Line;
            if (line.Index == 0)
                return;
            int defaultAmount = snapshot.Lines[line.Index - 1].IndentAmount;
            line.IndentAmount = System.Math.Max(0, GetIndentAmount(new TextSnapshotOffset(snapshot, line.StartOffset), defaultAmount));
        }
    }
}
