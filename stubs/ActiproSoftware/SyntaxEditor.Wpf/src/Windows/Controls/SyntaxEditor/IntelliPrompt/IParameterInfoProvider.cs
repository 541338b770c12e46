// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a language service that opens parameter info.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IParameterInfoProvider
    {
        bool RequestSession(IEditorView view);
    }
}
