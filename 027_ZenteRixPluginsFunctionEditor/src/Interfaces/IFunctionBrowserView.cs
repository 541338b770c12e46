using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The view of the function browser tool window.
    /// </summary>
    internal interface IFunctionBrowserView : IView
    {
    }
}
