/*
 * Tool window view model that holds the build output as settable text.
 */
namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionBuildOutputViewModel : IFunctionEditorToolWindowViewModel
    {
        string OutputText { get; set; }
    }
}
