// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a signature shown by a parameter-info session.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ISignatureItem
    {
        IContentProvider ContentProvider { get; }

        object Tag { get; }
    }
}
