using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// View model of the function editor's parameter browser tool window.
    /// </summary>
    internal interface IParameterBrowserToolViewModel : IParameterBrowserViewModel, IFunctionEditorToolWindowViewModel
    {
    }
}
