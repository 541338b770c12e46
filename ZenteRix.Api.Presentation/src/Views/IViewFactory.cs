using Autofac.Core;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// Creates a registered view with its view model as data context; null when no view is registered
    /// under the name or it is not a <typeparamref name="TView"/>.
    /// </summary>
    public interface IViewFactory
    {
        TView CreateView<TView>(string name) where TView : class;

        /// <summary>
        /// The registered view with its view model as data context; null when no view is registered under the name.
        /// </summary>
        IView CreateView(string name);

        TView CreateView<TView>(string name, IWindow owner) where TView : class;

        /// <summary>
        /// Creates the view with its view model resolved with these constructor arguments.
        /// </summary>
        TView CreateViewWithViewModelParameters<TView>(string name, Parameter[] viewModelParameters) where TView : class;
    }
}
