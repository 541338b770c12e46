// Stand-in for Actipro's SyntaxEditor IntelliPrompt: plain text content.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class PlainTextContentProvider : IContentProvider
    {
        private readonly string text;

        public PlainTextContentProvider(string text)
        {
            this.text = text;
        }

        public object GetContent() => text;
    }
}
