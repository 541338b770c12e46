namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// View model of the function properties tool window.
    /// </summary>
    internal interface IFunctionDefinitionPropertiesViewModel : IFunctionEditorToolWindowViewModel
    {
    }
}
