using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The view of the function parameters tool window.
    /// </summary>
    internal interface IFunctionParametersView : IView
    {
    }
}
