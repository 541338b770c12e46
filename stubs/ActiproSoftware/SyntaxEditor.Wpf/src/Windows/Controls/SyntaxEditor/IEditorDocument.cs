// Stand-in for Actipro's SyntaxEditor: the document an editor shows (a code document with a file name and a modified flag).
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public interface IEditorDocument : ICodeDocument
    {
        string FileName { get; set; }

        bool IsModified { get; set; }

        void SetText(string text);

        bool InsertText(string changeType, int offset, string text);
    }
}
