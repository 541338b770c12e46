/*
 * Pairs a composite session controller with its identifier string.
 */
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal interface ICompositeSessionViewModel
    {
        ICompositeSessionController Controller { get; }
        string Identifier { get; }
    }
}
