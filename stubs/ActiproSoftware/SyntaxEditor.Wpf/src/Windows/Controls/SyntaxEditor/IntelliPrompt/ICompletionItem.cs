// Stand-in for Actipro's SyntaxEditor IntelliPrompt: an item of a completion list.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ICompletionItem
    {
        string Text { get; }
    }
}
