using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The FDL completion provider (processors, parameters and constants).
    /// </summary>
    internal interface IFdlCompletionProvider : ICompletionProvider
    {
    }
}
