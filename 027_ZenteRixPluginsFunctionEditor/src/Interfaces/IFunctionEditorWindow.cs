using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The function editor window.
    /// </summary>
    internal interface IFunctionEditorWindow : IWindow
    {
    }
}
