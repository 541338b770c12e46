using ActiproSoftware.Text;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The FDL text formatter (registered on the languages the language factory builds).
    /// </summary>
    internal interface IFdlTextFormatter : ITextFormatter
    {
    }
}
