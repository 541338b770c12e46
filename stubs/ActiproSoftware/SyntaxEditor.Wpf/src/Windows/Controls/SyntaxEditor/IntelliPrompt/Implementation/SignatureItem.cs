// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a signature item (content and the object it describes).
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class SignatureItem : ISignatureItem
    {
        public SignatureItem(IContentProvider contentProvider, object tag)
        {
            ContentProvider = contentProvider;
            Tag = tag;
        }

        public IContentProvider ContentProvider { get; }

        public object Tag { get; }
    }
}
