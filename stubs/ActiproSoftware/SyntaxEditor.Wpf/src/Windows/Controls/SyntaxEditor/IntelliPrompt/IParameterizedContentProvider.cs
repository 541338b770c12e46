// Stand-in for Actipro's SyntaxEditor IntelliPrompt: content that marks the current parameter of a signature.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IParameterizedContentProvider : IContentProvider
    {
        int? ParameterIndex { get; set; }
    }
}
