// Stand-in for Actipro's SyntaxEditor: an editor's document text changed.
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorSnapshotChangedEventArgs : TextSnapshotChangedEventArgs
    {
        public EditorSnapshotChangedEventArgs(TextSnapshotChangedEventArgs e)
            : base(e.OldSnapshot, e.NewSnapshot, e.ChangeType, e.TypedText)
        {
        }

        public bool Handled { get; set; }
    }
}
