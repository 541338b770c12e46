// Stand-in for Actipro's SyntaxEditor IntelliPrompt: the common item images the callers name.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public enum CommonImage
    {
        Constant,
        Method,
        Parameter,
        Processor,
        Reference
    }
}
