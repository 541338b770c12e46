// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a session that is open from Open to Close on its view's editor (the stand-in shows no popup).
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public abstract class IntelliPromptSessionBase : IIntelliPromptSession
    {
        public abstract string SessionType { get; }

        public IEditorView View { get; private set; }

        public bool IsOpen { get; private set; }

        protected void OpenOn(IEditorView view)
        {
            View = view;
            IsOpen = true;
            view.SyntaxEditor.IntelliPrompt.Sessions.Opened(this);
        }

        public void Close(bool cancelled)
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            View.SyntaxEditor.IntelliPrompt.Sessions.Closed(this);
        }
    }
}
