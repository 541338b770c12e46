// Stand-in for Actipro's SyntaxEditor: an editor's IntelliPrompt sessions, by session type.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class IntelliPromptManager
    {
        public IntelliPromptSessionCollection Sessions { get; } = new IntelliPromptSessionCollection();
    }
}
