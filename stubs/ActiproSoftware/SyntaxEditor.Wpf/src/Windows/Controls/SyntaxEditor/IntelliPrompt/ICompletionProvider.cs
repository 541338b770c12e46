// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a language service that opens a completion list.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ICompletionProvider
    {
        bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
    }
}
