using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The FDL indent provider (registered on the languages the language factory builds).
    /// </summary>
    internal interface IFdlIndentProvider : IIndentProvider
    {
    }
}
