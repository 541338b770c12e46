// Stand-in for Actipro's SyntaxEditor IntelliPrompt: the base of a completion provider, keyed by name.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public abstract class CompletionProviderBase : ICompletionProvider
    {
        protected CompletionProviderBase(string key)
        {
            Key = key;
        }

        public string Key { get; }

        public abstract bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
    }
}
