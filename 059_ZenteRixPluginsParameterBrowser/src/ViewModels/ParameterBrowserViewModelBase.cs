/*
 * A shared abstract base for the browser's view models that adds nothing to
 * DisposableBindableBase.
 */
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.ParameterBrowser.ViewModels
{
    internal abstract class ParameterBrowserViewModelBase : DisposableBindableBase { }
}
