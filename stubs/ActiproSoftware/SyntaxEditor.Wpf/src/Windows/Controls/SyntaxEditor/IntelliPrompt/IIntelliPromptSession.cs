// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a session opened on an editor view.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IIntelliPromptSession
    {
        string SessionType { get; }

        IEditorView View { get; }

        bool IsOpen { get; }

        void Close(bool cancelled);
    }
}
