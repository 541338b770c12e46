/*
 * Pairs a composite session container controller with the name shown for it.
 */
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal interface ICompositeSessionContainerViewModel
    {
        ICompositeSessionContainerController Controller { get; }
        string DisplayName { get; }
    }
}
