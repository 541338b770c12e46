// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a code snippet.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ICodeSnippet
    {
        string Title { get; }

        string Text { get; }
    }
}
