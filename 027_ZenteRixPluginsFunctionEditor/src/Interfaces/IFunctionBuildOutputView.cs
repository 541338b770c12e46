using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    /// <summary>
    /// The view of the build output tool window.
    /// </summary>
    internal interface IFunctionBuildOutputView : IView
    {
    }
}
