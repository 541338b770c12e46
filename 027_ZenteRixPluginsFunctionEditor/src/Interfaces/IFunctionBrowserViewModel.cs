/*
 * Tool window view model that exposes the function definitions as a deferred-notification
 * observable collection.
 */
using ZenteRix.Api;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionBrowserViewModel : IFunctionEditorToolWindowViewModel
    {
        DeferredNotificationObservableCollection<IFunctionDefinitionController> FunctionDefinitions { get; }
    }
}
