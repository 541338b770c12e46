// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a code snippet (title and text).
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CodeSnippet : ICodeSnippet
    {
        public CodeSnippet(string title, string text)
        {
            Title = title;
            Text = text;
        }

        public string Title { get; }

        public string Text { get; }
    }
}
