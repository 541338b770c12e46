using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The view of the function properties tool window.
    /// </summary>
    internal interface IFunctionDefinitionPropertiesView : IView
    {
    }
}
