using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The constants editor window.
    /// </summary>
    internal interface IConstantEditorWindow : IWindow
    {
    }
}
