// Stand-in for Actipro's SyntaxEditor IntelliPrompt: gives the content shown in a popup.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IContentProvider
    {
        object GetContent();
    }
}
