// Stand-in for Actipro's SyntaxEditor: the editor's document.
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class EditorDocument : CodeDocument, IEditorDocument
    {
        /// <summary>Inserts text at the offset; a typing change hands the text on as the typed text.</summary>
        public bool InsertText(string changeType, int offset, string text)
        {
            string current = CurrentSnapshot.Text;
            if (offset < 0 || offset > current.Length || string.IsNullOrEmpty(text))
                return false;
            ApplyText(current.Insert(offset, text), changeType, changeType == TextChangeTypes.Typing ? text : null);
            return true;
        }
    }
}
